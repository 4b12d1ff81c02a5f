using UnityEngine;

namespace DalneLio.Magnetism
{
	public class EndlessProperty
	{
		/// <summary>
		/// 初始生成间隔
		/// </summary>
		public const float spawn_Interval = 10;
		
		/// <summary>
		/// 生成间隔增加时间间隔
		/// </summary>
		public const float spawn_intervalIncrementInterval = 5;
		
		/// <summary>
		/// 生成间隔增加
		/// </summary>
		public const float spawn_intervalIncrement = 0.2f;
		
		/// <summary>
		/// 距离初始速度
		/// </summary>
		public const float speed_startSpeed = 0.5f;
		
		/// <summary>
		/// 速度增加时间间隔
		/// </summary>
		public const float speed_incrementInterval = 8;
		
		/// <summary>
		/// 速度增加
		/// </summary>
		public const float speed_intervalIncrement = 0.1f;
		
		/// <summary>
		/// 分数最小临界值
		/// </summary>
		public const float scoreMinThreshold = 100;
		
		/// <summary>
		/// 分数最大临界值
		/// </summary>
		public const float scoreMaxThreshold = 5000;
	}
}
