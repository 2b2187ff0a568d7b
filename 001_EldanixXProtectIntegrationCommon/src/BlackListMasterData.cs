/*
 * Lookup lists a watch-list entry is chosen from; vehicle makes carry their models as children.
 */
namespace Eldanix.XProtectIntegration.Common
{
    public class BlackListMasterData
    {
        public IdName[] Sites { get; set; }
        public IdName[] Levels { get; set; }
        public IdName[] PlateStatuses { get; set; }
        public IdNameWithChilds[] VehicleMakes { get; set; }
        public IdName[] VehicleColors { get; set; }
    }
}
