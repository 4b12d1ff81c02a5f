/*
 * Holds game settings as a storable value type: health recovery delay, health cap, starting money,
 * costs, ad payback values, mission reset delay and section unlock cost. It also supplies the path
 * each setting set is read from and written to.
 */
using UnityEngine;
namespace DalneLio.Magnetism
{
    public struct GameConfigData : IStorable
    {
        public int RecoverDelay { get; set; }
        public int HealthMax { get; set; }
        public int OriginMoney { get; set; }
        public int RecoverCost { get; set; }
        public int AdsPaybackHealth { get; set; }
        public int AdsPaybackLimit { get; set; }
        public int MissionResetDelay { get; set; }
        public int SectionUnlockCost { get; set; }

        public string LoadPath
        {
            // The load path marks its location with a savelocation=resources option, while the
            // save path puts StorageDataUtil.ConfigResourceSavePrefix in front of the same
            // relative file.
            get { return "Configs/GameConfigData.bytes?savelocation=resources"; }
        }
        public string SavePath
        {
            get { return StorageDataUtil.ConfigResourceSavePrefix + "Configs/GameConfigData.bytes"; }
        }
    }
}
