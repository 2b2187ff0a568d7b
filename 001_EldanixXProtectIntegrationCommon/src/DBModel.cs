/*
 * Maps database tables to LINQ to SQL entity classes. Several Id/Name tables each own a set of
 * BlackList rows, VehicleMake also owns its Model rows, and LprData rows own a set of name/value
 * LprDataAdditionalField rows. Every mapped property raises PropertyChanging before it writes its
 * backing field and PropertyChanged after it writes it, and a DataContext tracking these objects
 * uses those events to decide what to save. Parent/child links are kept in step from both ends.
 * Adding an item to a parent's EntitySet, or removing one, runs an attach or detach callback that
 * sets or clears the child's reference. The child's reference setter then updates the parent's set
 * and copies the parent's Id into its foreign-key field. Identity keys come from the database and
 * are read back after insert.
 */
#pragma warning disable 1591

namespace Eldanix.XProtectIntegration.Common
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	/// <summary>
	/// Id/Name row that is the parent side of the Level_BlackList link. The TableAttribute has no
	/// Name, so the table name is taken from the class name.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public class Level : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// A single shared args object with an empty property name is reused for every
		/// PropertyChanging call. Listeners learn only that the object is about to change, not
		/// which property, and no allocation is made per setter.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		private int _Id;
		private string _Name;
		private EntitySet<BlackList> _BlackList;

		public Level()
		{
			// The set is built with attach/detach callbacks so that every Add, Remove or Assign on
			// BlackList also sets or clears the child's Level reference. Without them, the
			// collection and the children's references could disagree.
			this._BlackList = new EntitySet<BlackList>(new Action<BlackList>(this.attach_BlackList), new Action<BlackList>(this.detach_BlackList));
		}

		/// <summary>
		/// IsDbGenerated with AutoSync.OnInsert means the database chooses the identity on insert.
		/// LINQ to SQL then reads that value back into _Id, so a new Level's Id is only meaningful
		/// after SubmitChanges.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				// Assigning the value already held raises no events, so the change tracker records
				// no change for this property.
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		/// <summary>
		/// ThisKey Id is matched against the child's LevelId, so the set holds the BlackList rows
		/// whose LevelId equals this Id. With the NO ACTION rule, deleting this row does not remove
		/// those rows.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Level_BlackList", Storage="_BlackList", ThisKey="Id", OtherKey="LevelId", DeleteRule="NO ACTION")]
		public EntitySet<BlackList> BlackList
		{
			get
			{
				return this._BlackList;
			}
			set
			{
				// Assign replaces the set's contents with the given items and keeps the same
				// EntitySet instance. The callbacks wired in the constructor therefore stay in
				// place and run for each item removed or added.
				this._BlackList.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Called before the field is written in every setter. A tracker that keeps the original
		/// value on this event must still see the old value, so moving this call after the
		/// assignment would lose the original.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Unlike the changing event, this one carries the property name, so a new args object is
		/// created on each call.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// The EntitySet calls this when an item is added. It announces that this parent is
		/// changing and then points the child back at this parent so both ends agree.
		/// </summary>
		private void attach_BlackList(BlackList entity)
		{
			this.SendPropertyChanging();
			entity.Level = this;
		}
		
		/// <summary>
		/// The EntitySet calls this when an item leaves the set. Clearing the child's reference
		/// stops it from still naming this parent.
		/// </summary>
		private void detach_BlackList(BlackList entity)
		{
			this.SendPropertyChanging();
			entity.Level = null;
		}
	}
	
	/// <summary>
	/// Row holding text identifiers, local and UTC timestamps, frame and rectangle geometry stored
	/// as strings, and two optional binary images with their formats and file names. Any number of
	/// extra name/value pairs hang off it in LprDataAdditionalField.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public class LprData : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		private string _PacketId;
		private string _LpId;
		private string _Lane;
		/// <summary>
		/// Local and UTC times are stored as two independent columns. Nothing here derives one from
		/// the other, so the code that fills the record must set both.
		/// </summary>
		private System.DateTime _TimeLocal;
		private System.DateTime _TimeUtc;
		/// <summary>
		/// Sizes and rectangles are kept as text of up to 50 characters by the column types. Their
		/// format is whatever the writer chose, and this class does not parse it.
		/// </summary>
		private string _FrameSizePix;
		private string _LaneRectPix;
		private string _LaneRectRel;
		private string _PlateRectPix;
		private string _PlateRectRel;
		/// <summary>
		/// Link&lt;Binary&gt; wraps the image column so the bytes can be fetched when Image is
		/// first read instead of with the rest of the row.
		/// </summary>
		private System.Data.Linq.Link<System.Data.Linq.Binary> _Image;
		private string _ImageFormat;
		private string _ImageFileName;
		private System.Data.Linq.Link<System.Data.Linq.Binary> _Frame;
		private string _FrameFormat;
		private string _FrameFileName;
		private int _Id;
		private EntitySet<LprDataAdditionalField> _LprDataAdditionalField;
		
		public LprData()
		{
			this._LprDataAdditionalField = new EntitySet<LprDataAdditionalField>(new Action<LprDataAdditionalField>(this.attach_LprDataAdditionalField), new Action<LprDataAdditionalField>(this.detach_LprDataAdditionalField));
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PacketId", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string PacketId
		{
			get
			{
				return this._PacketId;
			}
			set
			{
				if ((this._PacketId != value))
				{
					this.SendPropertyChanging();
					this._PacketId = value;
					this.SendPropertyChanged("PacketId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LpId", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string LpId
		{
			get
			{
				return this._LpId;
			}
			set
			{
				if ((this._LpId != value))
				{
					this.SendPropertyChanging();
					this._LpId = value;
					this.SendPropertyChanged("LpId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Lane", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string Lane
		{
			get
			{
				return this._Lane;
			}
			set
			{
				if ((this._Lane != value))
				{
					this.SendPropertyChanging();
					this._Lane = value;
					this.SendPropertyChanged("Lane");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TimeLocal", DbType="DateTime NOT NULL")]
		public System.DateTime TimeLocal
		{
			get
			{
				return this._TimeLocal;
			}
			set
			{
				if ((this._TimeLocal != value))
				{
					this.SendPropertyChanging();
					this._TimeLocal = value;
					this.SendPropertyChanged("TimeLocal");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TimeUtc", DbType="DateTime NOT NULL")]
		public System.DateTime TimeUtc
		{
			get
			{
				return this._TimeUtc;
			}
			set
			{
				if ((this._TimeUtc != value))
				{
					this.SendPropertyChanging();
					this._TimeUtc = value;
					this.SendPropertyChanged("TimeUtc");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FrameSizePix", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string FrameSizePix
		{
			get
			{
				return this._FrameSizePix;
			}
			set
			{
				if ((this._FrameSizePix != value))
				{
					this.SendPropertyChanging();
					this._FrameSizePix = value;
					this.SendPropertyChanged("FrameSizePix");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LaneRectPix", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string LaneRectPix
		{
			get
			{
				return this._LaneRectPix;
			}
			set
			{
				if ((this._LaneRectPix != value))
				{
					this.SendPropertyChanging();
					this._LaneRectPix = value;
					this.SendPropertyChanged("LaneRectPix");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LaneRectRel", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string LaneRectRel
		{
			get
			{
				return this._LaneRectRel;
			}
			set
			{
				if ((this._LaneRectRel != value))
				{
					this.SendPropertyChanging();
					this._LaneRectRel = value;
					this.SendPropertyChanged("LaneRectRel");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PlateRectPix", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string PlateRectPix
		{
			get
			{
				return this._PlateRectPix;
			}
			set
			{
				if ((this._PlateRectPix != value))
				{
					this.SendPropertyChanging();
					this._PlateRectPix = value;
					this.SendPropertyChanged("PlateRectPix");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PlateRectRel", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string PlateRectRel
		{
			get
			{
				return this._PlateRectRel;
			}
			set
			{
				if ((this._PlateRectRel != value))
				{
					this.SendPropertyChanging();
					this._PlateRectRel = value;
					this.SendPropertyChanged("PlateRectRel");
				}
			}
		}
		
		/// <summary>
		/// UpdateCheck.Never keeps this large column out of the optimistic-concurrency comparison
		/// on update and delete. Only the other columns are compared against their original values.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Image", DbType="Image", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary Image
		{
			get
			{
				// Reading Value on a Link with a deferred source loads the column at this point. A
				// record built in memory simply returns what was assigned, or null.
				return this._Image.Value;
			}
			set
			{
				// There is no equality test in this setter. Every assignment raises both events,
				// even one that stores the same value again.
				this.SendPropertyChanging();
				this._Image.Value = value;
				this.SendPropertyChanged("Image");
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ImageFormat", DbType="NVarChar(50)")]
		public string ImageFormat
		{
			get
			{
				return this._ImageFormat;
			}
			set
			{
				if ((this._ImageFormat != value))
				{
					this.SendPropertyChanging();
					this._ImageFormat = value;
					this.SendPropertyChanged("ImageFormat");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ImageFileName", DbType="NVarChar(100)")]
		public string ImageFileName
		{
			get
			{
				return this._ImageFileName;
			}
			set
			{
				if ((this._ImageFileName != value))
				{
					this.SendPropertyChanging();
					this._ImageFileName = value;
					this.SendPropertyChanged("ImageFileName");
				}
			}
		}
		
		/// <summary>
		/// Second binary column, handled like Image: loaded lazily, nullable, and left out of
		/// concurrency checks.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Frame", DbType="Image", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary Frame
		{
			get
			{
				return this._Frame.Value;
			}
			set
			{
				this.SendPropertyChanging();
				// The setter writes through the Link without comparing values, as Image does.
				this._Frame.Value = value;
				this.SendPropertyChanged("Frame");
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FrameFormat", DbType="NVarChar(50)")]
		public string FrameFormat
		{
			get
			{
				return this._FrameFormat;
			}
			set
			{
				if ((this._FrameFormat != value))
				{
					this.SendPropertyChanging();
					this._FrameFormat = value;
					this.SendPropertyChanged("FrameFormat");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FrameFileName", DbType="NVarChar(100)")]
		public string FrameFileName
		{
			get
			{
				return this._FrameFileName;
			}
			set
			{
				if ((this._FrameFileName != value))
				{
					this.SendPropertyChanging();
					this._FrameFileName = value;
					this.SendPropertyChanged("FrameFileName");
				}
			}
		}
		
		/// <summary>
		/// Primary key filled by the database on insert. Child LprDataAdditionalField rows refer to
		/// it through LprDataId.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		/// <summary>
		/// Children are the LprDataAdditionalField rows whose LprDataId equals this Id. With the NO
		/// ACTION rule, deleting this record does not delete them.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="LprData_LprDataAdditionalField", Storage="_LprDataAdditionalField", ThisKey="Id", OtherKey="LprDataId", DeleteRule="NO ACTION")]
		public EntitySet<LprDataAdditionalField> LprDataAdditionalField
		{
			get
			{
				return this._LprDataAdditionalField;
			}
			set
			{
				this._LprDataAdditionalField.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Adding field f to this set calls this method, which assigns f.LprData. That setter sees
		/// a new parent, stores it, calls Add on this same set again, and copies this Id into
		/// f.LprDataId.
		/// </summary>
		private void attach_LprDataAdditionalField(LprDataAdditionalField entity)
		{
			this.SendPropertyChanging();
			entity.LprData = this;
		}
		
		/// <summary>
		/// Removing field f from this set calls this method. Setting f.LprData to null clears f's
		/// reference and sets f.LprDataId to 0.
		/// </summary>
		private void detach_LprDataAdditionalField(LprDataAdditionalField entity)
		{
			this.SendPropertyChanging();
			entity.LprData = null;
		}
	}
	
	/// <summary>
	/// Name/value pair belonging to one LprData row through LprDataId. The column types limit the
	/// name to 100 characters and the value to 1000, and neither may be null.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public class LprDataAdditionalField : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		private string _FieldName;
		private string _FieldValue;
		private int _Id;
		private int _LprDataId;
		/// <summary>
		/// Holds the parent object. It starts neither loaded nor assigned, so the first read of
		/// LprData can fetch the parent by LprDataId.
		/// </summary>
		private EntityRef<LprData> _LprData;
		
		public LprDataAdditionalField()
		{
			// default(EntityRef) is the unloaded, unassigned state. HasLoadedOrAssignedValue stays
			// false until the parent is read through a context or assigned.
			this._LprData = default(EntityRef<LprData>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FieldName", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string FieldName
		{
			get
			{
				return this._FieldName;
			}
			set
			{
				if ((this._FieldName != value))
				{
					this.SendPropertyChanging();
					this._FieldName = value;
					this.SendPropertyChanged("FieldName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FieldValue", DbType="NVarChar(1000) NOT NULL", CanBeNull=false)]
		public string FieldValue
		{
			get
			{
				return this._FieldValue;
			}
			set
			{
				if ((this._FieldValue != value))
				{
					this.SendPropertyChanging();
					this._FieldValue = value;
					this.SendPropertyChanged("FieldValue");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		/// <summary>
		/// Foreign-key column holding the owning LprData Id. It can be written directly only while
		/// the LprData reference is still untouched.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LprDataId", DbType="Int NOT NULL")]
		public int LprDataId
		{
			get
			{
				return this._LprDataId;
			}
			set
			{
				if ((this._LprDataId != value))
				{
					// Once the parent object has been loaded or assigned, changing the key alone
					// would make it disagree with that object, so the setter throws and the caller
					// must assign LprData instead. Before that point, writing the key links the
					// field to a parent by Id alone.
					if (this._LprData.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._LprDataId = value;
					this.SendPropertyChanged("LprDataId");
				}
			}
		}
		
		/// <summary>
		/// IsForeignKey marks this end as the one that stores the key. ThisKey LprDataId is matched
		/// to the parent's Id.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="LprData_LprDataAdditionalField", Storage="_LprData", ThisKey="LprDataId", OtherKey="Id", IsForeignKey=true)]
		public LprData LprData
		{
			get
			{
				return this._LprData.Entity;
			}
			set
			{
				// The old parent is captured before anything changes so the field can be removed
				// from that parent's set.
				LprData previousValue = this._LprData.Entity;
				// The second condition lets the first assignment through even when it equals the
				// current value. For example, setting null on a fresh object still marks the
				// reference as assigned, and direct writes to LprDataId are blocked from then on.
				if (((previousValue != value) 
							|| (this._LprData.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before Remove is called. Remove runs the old
						// parent's detach callback, which sets LprData to null again. By then
						// previousValue is null, equal to the new value, and the reference already
						// counts as assigned, so that nested call changes nothing.
						this._LprData.Entity = null;
						previousValue.LprDataAdditionalField.Remove(this);
					}
					this._LprData.Entity = value;
					if ((value != null))
					{
						// Adding this field to the new parent's set runs that parent's attach
						// callback, which assigns LprData = value again. The reference already
						// holds value and is assigned, so the nested call stops at the guard.
						value.LprDataAdditionalField.Add(this);
						// Copies the parent's Id as it is now. For a new LprData whose Id has not
						// been set, the value copied is 0.
						this._LprDataId = value.Id;
					}
					else
					{
						// With no parent, the key falls back to 0. The backing field is written
						// directly, so the LprDataId setter's guard is not triggered.
						this._LprDataId = default(int);
					}
					this.SendPropertyChanged("LprData");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	/// <summary>
	/// Id/Name row that is a child of VehicleMake through VehicleMakeId and the parent of BlackList
	/// rows through its own Id.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public class Model : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		private int _Id;
		private string _Name;
		private int _VehicleMakeId;
		private EntityRef<VehicleMake> _VehicleMake;
		private EntitySet<BlackList> _BlackList;

		public Model()
		{
			// Starts with the make reference neither loaded nor assigned, so VehicleMakeId can
			// still be set by hand until VehicleMake is read or assigned.
			this._VehicleMake = default(EntityRef<VehicleMake>);
			this._BlackList = new EntitySet<BlackList>(new Action<BlackList>(this.attach_BlackList), new Action<BlackList>(this.detach_BlackList));
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VehicleMakeId", DbType="Int NOT NULL")]
		public int VehicleMakeId
		{
			get
			{
				return this._VehicleMakeId;
			}
			set
			{
				if ((this._VehicleMakeId != value))
				{
					// After the VehicleMake object is loaded or assigned, the key must be changed
					// through VehicleMake. A direct write here throws so that key and object
					// cannot disagree.
					if (this._VehicleMake.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._VehicleMakeId = value;
					this.SendPropertyChanged("VehicleMakeId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="VehicleMake_Model", Storage="_VehicleMake", ThisKey="VehicleMakeId", OtherKey="Id", IsForeignKey=true)]
		public VehicleMake VehicleMake
		{
			get
			{
				return this._VehicleMake.Entity;
			}
			set
			{
				VehicleMake previousValue = this._VehicleMake.Entity;
				// Same pattern as LprDataAdditionalField.LprData. Either the make changes, or this
				// is the first assignment and it marks the reference as assigned.
				if (((previousValue != value) 
							|| (this._VehicleMake.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Cleared first so that the detach callback started by Remove finds
						// nothing left to do.
						this._VehicleMake.Entity = null;
						// Model here is the old make's set of models, not this class. Removing
						// this model from it runs that make's detach_Model callback.
						previousValue.Model.Remove(this);
					}
					this._VehicleMake.Entity = value;
					if ((value != null))
					{
						// Adds this model to the new make's Model set, whose attach callback finds
						// the reference already set and returns without further changes.
						value.Model.Add(this);
						// For example, moving a model to a make with Id 7 sets VehicleMakeId to 7
						// here. The old make's set no longer contains this model.
						this._VehicleMakeId = value.Id;
					}
					else
					{
						// Clearing the make sets the key to 0 through the backing field, avoiding
						// the guarded setter.
						this._VehicleMakeId = default(int);
					}
					this.SendPropertyChanged("VehicleMake");
				}
			}
		}
		
		/// <summary>
		/// BlackList rows whose ModelId equals this Id. With the NO ACTION rule, deleting this
		/// model does not remove them.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Model_BlackList", Storage="_BlackList", ThisKey="Id", OtherKey="ModelId", DeleteRule="NO ACTION")]
		public EntitySet<BlackList> BlackList
		{
			get
			{
				return this._BlackList;
			}
			set
			{
				this._BlackList.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_BlackList(BlackList entity)
		{
			this.SendPropertyChanging();
			// Points an added BlackList row at this model so that the collection and the row's
			// reference agree.
			entity.Model = this;
		}
		
		private void detach_BlackList(BlackList entity)
		{
			this.SendPropertyChanging();
			entity.Model = null;
		}
	}
	
	/// <summary>
	/// Id/Name row that is the parent of BlackList rows through their SiteId. It follows the same
	/// attach/detach pattern as Level.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public class Site : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		private int _Id;
		private string _Name;
		private EntitySet<BlackList> _BlackList;

		public Site()
		{
			this._BlackList = new EntitySet<BlackList>(new Action<BlackList>(this.attach_BlackList), new Action<BlackList>(this.detach_BlackList));
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		/// <summary>
		/// Matches each BlackList row's SiteId to this Id. Assign replaces the whole set and runs
		/// the callbacks for every item.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Site_BlackList", Storage="_BlackList", ThisKey="Id", OtherKey="SiteId", DeleteRule="NO ACTION")]
		public EntitySet<BlackList> BlackList
		{
			get
			{
				return this._BlackList;
			}
			set
			{
				this._BlackList.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_BlackList(BlackList entity)
		{
			this.SendPropertyChanging();
			// Sets the added row's Site reference so that the collection and the row agree.
			entity.Site = this;
		}
		
		private void detach_BlackList(BlackList entity)
		{
			this.SendPropertyChanging();
			entity.Site = null;
		}
	}
	
	/// <summary>
	/// Id/Name row that is the parent of BlackList rows through their PlateStatusId.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public class PlateStatus : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		private int _Id;
		private string _Name;
		private EntitySet<BlackList> _BlackList;

		public PlateStatus()
		{
			this._BlackList = new EntitySet<BlackList>(new Action<BlackList>(this.attach_BlackList), new Action<BlackList>(this.detach_BlackList));
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		/// <summary>
		/// BlackList rows whose PlateStatusId equals this Id. With the NO ACTION rule, deleting a
		/// status does not remove them.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="PlateStatus_BlackList", Storage="_BlackList", ThisKey="Id", OtherKey="PlateStatusId", DeleteRule="NO ACTION")]
		public EntitySet<BlackList> BlackList
		{
			get
			{
				return this._BlackList;
			}
			set
			{
				this._BlackList.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_BlackList(BlackList entity)
		{
			this.SendPropertyChanging();
			entity.PlateStatus = this;
		}
		
		private void detach_BlackList(BlackList entity)
		{
			this.SendPropertyChanging();
			// Clears the removed row's PlateStatus reference so it no longer points at this
			// status.
			entity.PlateStatus = null;
		}
	}
	
	/// <summary>
	/// Id/Name row that is the parent of BlackList rows through their VehicleColorId.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public class VehicleColor : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		private int _Id;
		private string _Name;
		private EntitySet<BlackList> _BlackList;

		public VehicleColor()
		{
			this._BlackList = new EntitySet<BlackList>(new Action<BlackList>(this.attach_BlackList), new Action<BlackList>(this.detach_BlackList));
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		/// <summary>
		/// BlackList rows whose VehicleColorId equals this Id. Deleting this row does not cascade
		/// to them.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="VehicleColor_BlackList", Storage="_BlackList", ThisKey="Id", OtherKey="VehicleColorId", DeleteRule="NO ACTION")]
		public EntitySet<BlackList> BlackList
		{
			get
			{
				return this._BlackList;
			}
			set
			{
				this._BlackList.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_BlackList(BlackList entity)
		{
			this.SendPropertyChanging();
			// Points an added BlackList row at this colour so that both ends stay in step.
			entity.VehicleColor = this;
		}
		
		private void detach_BlackList(BlackList entity)
		{
			this.SendPropertyChanging();
			entity.VehicleColor = null;
		}
	}
	
	/// <summary>
	/// Id/Name row with two child sets, BlackList rows and Model rows, both matched on the child's
	/// VehicleMakeId. Each set has its own attach/detach pair.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public class VehicleMake : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		private int _Id;
		private string _Name;
		private EntitySet<BlackList> _BlackList;
		private EntitySet<Model> _Model;

		public VehicleMake()
		{
			this._BlackList = new EntitySet<BlackList>(new Action<BlackList>(this.attach_BlackList), new Action<BlackList>(this.detach_BlackList));
			// Each set gets its own callbacks because they update different child types: BlackList
			// rows through their VehicleMake reference, and Model rows through Model.VehicleMake.
			this._Model = new EntitySet<Model>(new Action<Model>(this.attach_Model), new Action<Model>(this.detach_Model));
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="VehicleMake_BlackList", Storage="_BlackList", ThisKey="Id", OtherKey="VehicleMakeId", DeleteRule="NO ACTION")]
		public EntitySet<BlackList> BlackList
		{
			get
			{
				return this._BlackList;
			}
			set
			{
				this._BlackList.Assign(value);
			}
		}
		
		/// <summary>
		/// Model rows whose VehicleMakeId equals this Id. This is the other end of
		/// Model.VehicleMake, and the Model setter adds to and removes from this set.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="VehicleMake_Model", Storage="_Model", ThisKey="Id", OtherKey="VehicleMakeId", DeleteRule="NO ACTION")]
		public EntitySet<Model> Model
		{
			get
			{
				return this._Model;
			}
			set
			{
				this._Model.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_BlackList(BlackList entity)
		{
			this.SendPropertyChanging();
			// Sets the added BlackList row's VehicleMake reference. The same row may also appear
			// in a Model's BlackList set, which sets its Model reference separately.
			entity.VehicleMake = this;
		}
		
		private void detach_BlackList(BlackList entity)
		{
			this.SendPropertyChanging();
			entity.VehicleMake = null;
		}
		
		/// <summary>
		/// Adding model m to this set runs this method, and m.VehicleMake = this does the rest. It
		/// removes m from its previous make's set, adds m here, and copies this Id into
		/// m.VehicleMakeId.
		/// </summary>
		private void attach_Model(Model entity)
		{
			this.SendPropertyChanging();
			entity.VehicleMake = this;
		}
		
		/// <summary>
		/// Removing model m from this set sets m.VehicleMake to null, which leaves m with no make
		/// and sets its VehicleMakeId to 0.
		/// </summary>
		private void detach_Model(Model entity)
		{
			this.SendPropertyChanging();
			entity.VehicleMake = null;
		}
	}
}
#pragma warning restore 1591
