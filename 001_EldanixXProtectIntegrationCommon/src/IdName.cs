/*
 * Id and Name pair that stands for any lookup entity outside the database layer. Equality is by
 * value, and implicit conversions turn each lookup entity into one; vehicle makes become
 * IdNameWithChilds holding their models.
 */
using System.Linq;

namespace Eldanix.XProtectIntegration.Common
{
    public class IdName
    {
        public int Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// The exact-type check means an IdNameWithChilds never equals a plain IdName, even with
        /// the same Id and Name.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((IdName) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the same two fields as Equals, so equal values hash alike; unchecked lets
                // Id * 397 wrap instead of throwing on overflow.
                return (Id * 397) ^ (Name != null ? Name.GetHashCode() : 0);
            }
        }

        protected bool Equals(IdName other)
        {
            return Id == other.Id && string.Equals(Name, other.Name);
        }

        /// <summary>
        /// Each conversion builds a new object from Id and Name, so a null input throws rather than
        /// giving null.
        /// </summary>
        public static implicit operator IdName(Level input)
        {
            return new IdName
            {
                Id = input.Id,
                Name = input.Name,
            };
        }
        public static implicit operator IdName(Site input)
        {
            return new IdName
            {
                Id = input.Id,
                Name = input.Name,
            };
        }
        public static implicit operator IdName(Model input)
        {
            return new IdName
            {
                Id = input.Id,
                Name = input.Name,
            };
        }
        public static implicit operator IdName(PlateStatus input)
        {
            return new IdName
            {
                Id = input.Id,
                Name = input.Name,
            };
        }
        public static implicit operator IdName(VehicleColor input)
        {
            return new IdName
            {
                Id = input.Id,
                Name = input.Name,
            };
        }
    }

    public class IdNameWithChilds : IdName
    {
        public IdName[] Childs { get; set; }

        /// <summary>
        /// Each model is converted through the Model operator into a plain IdName; a make with no
        /// models gets an empty array.
        /// </summary>
        public static implicit operator IdNameWithChilds(VehicleMake input)
        {
            return new IdNameWithChilds
            {
                Id = input.Id,
                Name = input.Name,
                Childs = input.Model.ToList().ConvertAll(item => (IdName)item).ToArray()
            };
        }
    }
}
