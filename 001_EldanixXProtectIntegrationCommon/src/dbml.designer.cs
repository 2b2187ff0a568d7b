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

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="C:\\Users\\Developer\\AppData\\Local\\Temp\\LprDatabase.sdf")]
	public partial class LprDatabaseContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    #endregion
		
		public LprDatabaseContext(string connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public LprDatabaseContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public LprDatabaseContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public LprDatabaseContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public System.Data.Linq.Table<BlackList> BlackList
		{
			get
			{
				return this.GetTable<BlackList>();
			}
		}
		
		public System.Data.Linq.Table<Level> Level
		{
			get
			{
				return this.GetTable<Level>();
			}
		}
		
		public System.Data.Linq.Table<LprData> LprData
		{
			get
			{
				return this.GetTable<LprData>();
			}
		}
		
		public System.Data.Linq.Table<LprDataAdditionalField> LprDataAdditionalField
		{
			get
			{
				return this.GetTable<LprDataAdditionalField>();
			}
		}
		
		public System.Data.Linq.Table<Model> Model
		{
			get
			{
				return this.GetTable<Model>();
			}
		}
		
		public System.Data.Linq.Table<PlateStatus> PlateStatus
		{
			get
			{
				return this.GetTable<PlateStatus>();
			}
		}
		
		public System.Data.Linq.Table<Site> Site
		{
			get
			{
				return this.GetTable<Site>();
			}
		}
		
		public System.Data.Linq.Table<VehicleColor> VehicleColor
		{
			get
			{
				return this.GetTable<VehicleColor>();
			}
		}
		
		public System.Data.Linq.Table<VehicleMake> VehicleMake
		{
			get
			{
				return this.GetTable<VehicleMake>();
			}
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public partial class BlackList : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private string _Lpr;
		
		private int _SiteId;
		
		private int _LevelId;
		
		private int _PlateStatusId;
		
		private int _VehicleMakeId;
		
		private int _ModelId;
		
		private int _VehicleColorId;
		
		private string _Features;
		
		private System.DateTime _CrimeTime;
		
		private bool _GenerateAlarm;
		
		private EntityRef<Level> _Level;
		
		private EntityRef<Model> _Model;
		
		private EntityRef<PlateStatus> _PlateStatus;
		
		private EntityRef<Site> _Site;
		
		private EntityRef<VehicleColor> _VehicleColor;
		
		private EntityRef<VehicleMake> _VehicleMake;
		
    #region Extensibility Method Definitions
    partial void OnIdChanging(int value);
    partial void OnIdChanged();
    partial void OnLprChanging(string value);
    partial void OnLprChanged();
    partial void OnSiteIdChanging(int value);
    partial void OnSiteIdChanged();
    partial void OnLevelIdChanging(int value);
    partial void OnLevelIdChanged();
    partial void OnPlateStatusIdChanging(int value);
    partial void OnPlateStatusIdChanged();
    partial void OnVehicleMakeIdChanging(int value);
    partial void OnVehicleMakeIdChanged();
    partial void OnModelIdChanging(int value);
    partial void OnModelIdChanged();
    partial void OnVehicleColorIdChanging(int value);
    partial void OnVehicleColorIdChanged();
    partial void OnFeaturesChanging(string value);
    partial void OnFeaturesChanged();
    partial void OnCrimeTimeChanging(System.DateTime value);
    partial void OnCrimeTimeChanged();
    partial void OnGenerateAlarmChanging(bool value);
    partial void OnGenerateAlarmChanged();
    #endregion
		
		public BlackList()
		{
			this._Level = default(EntityRef<Level>);
			this._Model = default(EntityRef<Model>);
			this._PlateStatus = default(EntityRef<PlateStatus>);
			this._Site = default(EntityRef<Site>);
			this._VehicleColor = default(EntityRef<VehicleColor>);
			this._VehicleMake = default(EntityRef<VehicleMake>);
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
					this.OnIdChanging(value);
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
					this.OnIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Lpr", DbType="NVarChar(30) NOT NULL", CanBeNull=false)]
		public string Lpr
		{
			get
			{
				return this._Lpr;
			}
			set
			{
				if ((this._Lpr != value))
				{
					this.OnLprChanging(value);
					this.SendPropertyChanging();
					this._Lpr = value;
					this.SendPropertyChanged("Lpr");
					this.OnLprChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SiteId", DbType="Int NOT NULL")]
		public int SiteId
		{
			get
			{
				return this._SiteId;
			}
			set
			{
				if ((this._SiteId != value))
				{
					if (this._Site.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnSiteIdChanging(value);
					this.SendPropertyChanging();
					this._SiteId = value;
					this.SendPropertyChanged("SiteId");
					this.OnSiteIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LevelId", DbType="Int NOT NULL")]
		public int LevelId
		{
			get
			{
				return this._LevelId;
			}
			set
			{
				if ((this._LevelId != value))
				{
					if (this._Level.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnLevelIdChanging(value);
					this.SendPropertyChanging();
					this._LevelId = value;
					this.SendPropertyChanged("LevelId");
					this.OnLevelIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PlateStatusId", DbType="Int NOT NULL")]
		public int PlateStatusId
		{
			get
			{
				return this._PlateStatusId;
			}
			set
			{
				if ((this._PlateStatusId != value))
				{
					if (this._PlateStatus.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnPlateStatusIdChanging(value);
					this.SendPropertyChanging();
					this._PlateStatusId = value;
					this.SendPropertyChanged("PlateStatusId");
					this.OnPlateStatusIdChanged();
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
					if (this._VehicleMake.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnVehicleMakeIdChanging(value);
					this.SendPropertyChanging();
					this._VehicleMakeId = value;
					this.SendPropertyChanged("VehicleMakeId");
					this.OnVehicleMakeIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelId", DbType="Int NOT NULL")]
		public int ModelId
		{
			get
			{
				return this._ModelId;
			}
			set
			{
				if ((this._ModelId != value))
				{
					if (this._Model.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnModelIdChanging(value);
					this.SendPropertyChanging();
					this._ModelId = value;
					this.SendPropertyChanged("ModelId");
					this.OnModelIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VehicleColorId", DbType="Int NOT NULL")]
		public int VehicleColorId
		{
			get
			{
				return this._VehicleColorId;
			}
			set
			{
				if ((this._VehicleColorId != value))
				{
					if (this._VehicleColor.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnVehicleColorIdChanging(value);
					this.SendPropertyChanging();
					this._VehicleColorId = value;
					this.SendPropertyChanged("VehicleColorId");
					this.OnVehicleColorIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Features", DbType="NVarChar(1000)")]
		public string Features
		{
			get
			{
				return this._Features;
			}
			set
			{
				if ((this._Features != value))
				{
					this.OnFeaturesChanging(value);
					this.SendPropertyChanging();
					this._Features = value;
					this.SendPropertyChanged("Features");
					this.OnFeaturesChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CrimeTime", DbType="DateTime NOT NULL")]
		public System.DateTime CrimeTime
		{
			get
			{
				return this._CrimeTime;
			}
			set
			{
				if ((this._CrimeTime != value))
				{
					this.OnCrimeTimeChanging(value);
					this.SendPropertyChanging();
					this._CrimeTime = value;
					this.SendPropertyChanged("CrimeTime");
					this.OnCrimeTimeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GenerateAlarm", DbType="Bit NOT NULL")]
		public bool GenerateAlarm
		{
			get
			{
				return this._GenerateAlarm;
			}
			set
			{
				if ((this._GenerateAlarm != value))
				{
					this.OnGenerateAlarmChanging(value);
					this.SendPropertyChanging();
					this._GenerateAlarm = value;
					this.SendPropertyChanged("GenerateAlarm");
					this.OnGenerateAlarmChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Level_BlackList", Storage="_Level", ThisKey="LevelId", OtherKey="Id", IsForeignKey=true)]
		public Level Level
		{
			get
			{
				return this._Level.Entity;
			}
			set
			{
				Level previousValue = this._Level.Entity;
				if (((previousValue != value) 
							|| (this._Level.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Level.Entity = null;
						previousValue.BlackList.Remove(this);
					}
					this._Level.Entity = value;
					if ((value != null))
					{
						value.BlackList.Add(this);
						this._LevelId = value.Id;
					}
					else
					{
						this._LevelId = default(int);
					}
					this.SendPropertyChanged("Level");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Model_BlackList", Storage="_Model", ThisKey="ModelId", OtherKey="Id", IsForeignKey=true)]
		public Model Model
		{
			get
			{
				return this._Model.Entity;
			}
			set
			{
				Model previousValue = this._Model.Entity;
				if (((previousValue != value) 
							|| (this._Model.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Model.Entity = null;
						previousValue.BlackList.Remove(this);
					}
					this._Model.Entity = value;
					if ((value != null))
					{
						value.BlackList.Add(this);
						this._ModelId = value.Id;
					}
					else
					{
						this._ModelId = default(int);
					}
					this.SendPropertyChanged("Model");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="PlateStatus_BlackList", Storage="_PlateStatus", ThisKey="PlateStatusId", OtherKey="Id", IsForeignKey=true)]
		public PlateStatus PlateStatus
		{
			get
			{
				return this._PlateStatus.Entity;
			}
			set
			{
				PlateStatus previousValue = this._PlateStatus.Entity;
				if (((previousValue != value) 
							|| (this._PlateStatus.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._PlateStatus.Entity = null;
						previousValue.BlackList.Remove(this);
					}
					this._PlateStatus.Entity = value;
					if ((value != null))
					{
						value.BlackList.Add(this);
						this._PlateStatusId = value.Id;
					}
					else
					{
						this._PlateStatusId = default(int);
					}
					this.SendPropertyChanged("PlateStatus");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Site_BlackList", Storage="_Site", ThisKey="SiteId", OtherKey="Id", IsForeignKey=true)]
		public Site Site
		{
			get
			{
				return this._Site.Entity;
			}
			set
			{
				Site previousValue = this._Site.Entity;
				if (((previousValue != value) 
							|| (this._Site.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Site.Entity = null;
						previousValue.BlackList.Remove(this);
					}
					this._Site.Entity = value;
					if ((value != null))
					{
						value.BlackList.Add(this);
						this._SiteId = value.Id;
					}
					else
					{
						this._SiteId = default(int);
					}
					this.SendPropertyChanged("Site");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="VehicleColor_BlackList", Storage="_VehicleColor", ThisKey="VehicleColorId", OtherKey="Id", IsForeignKey=true)]
		public VehicleColor VehicleColor
		{
			get
			{
				return this._VehicleColor.Entity;
			}
			set
			{
				VehicleColor previousValue = this._VehicleColor.Entity;
				if (((previousValue != value) 
							|| (this._VehicleColor.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._VehicleColor.Entity = null;
						previousValue.BlackList.Remove(this);
					}
					this._VehicleColor.Entity = value;
					if ((value != null))
					{
						value.BlackList.Add(this);
						this._VehicleColorId = value.Id;
					}
					else
					{
						this._VehicleColorId = default(int);
					}
					this.SendPropertyChanged("VehicleColor");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="VehicleMake_BlackList", Storage="_VehicleMake", ThisKey="VehicleMakeId", OtherKey="Id", IsForeignKey=true)]
		public VehicleMake VehicleMake
		{
			get
			{
				return this._VehicleMake.Entity;
			}
			set
			{
				VehicleMake previousValue = this._VehicleMake.Entity;
				if (((previousValue != value) 
							|| (this._VehicleMake.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._VehicleMake.Entity = null;
						previousValue.BlackList.Remove(this);
					}
					this._VehicleMake.Entity = value;
					if ((value != null))
					{
						value.BlackList.Add(this);
						this._VehicleMakeId = value.Id;
					}
					else
					{
						this._VehicleMakeId = default(int);
					}
					this.SendPropertyChanged("VehicleMake");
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
}
#pragma warning restore 1591
