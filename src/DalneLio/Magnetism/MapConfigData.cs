/*
 * A config record for one map holding its ID, name, star and money unlock values. It also holds
 * the resource path it loads from and a save path built on StorageDataUtil's config prefix, as
 * IStorable requires.
 */
namespace DalneLio.Magnetism
{

    /// <summary>
    /// 地图配置文件
    /// </summary>
    public struct MapConfigData : IStorable
    {
        //数据模型
        public int ID { get; set; }
        public string MapName { get; set; }
        public int UnlockStar { get; set; }
        public int UnlockMoney { get; set; }

        //读取路径：Configs/MapConfigData.bytes?savelocation=resources
        public string LoadPath
        {
            get
            {
                return "Configs/MapConfigData.bytes?savelocation=resources";
			}
        }
        //保存路径;ConfigResourceSavePrefix + "Configs/MapConfigData.bytes";
        public string SavePath
        {
            get
            {
                return StorageDataUtil.ConfigResourceSavePrefix + "Configs/MapConfigData.bytes";
            }
        }
    }
}
