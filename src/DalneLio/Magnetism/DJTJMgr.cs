using System;

using System.Collections;

using System.Collections.Generic;

using UnityEngine;

namespace DalneLio.Magnetism
{
	/// <summary>
	/// DDJ统计管理器.
	/// </summary>
	public	class DJTJMgr : MonoBehaviour
	{
		/// <summary>
		/// 数据统计的值类型.
		/// </summary>
		public struct Field
		{
			/// <summary>
			/// Gets or sets the act.
			/// </summary>
			/// <value>The act.</value>
			public string act { get; set; }

			/// <summary>
			/// Gets or sets the imei.
			/// </summary>
			/// <value>The imei.</value>
			public string imei { get; set; }

			/// <summary>
			/// Gets or sets the second.
			/// </summary>
			/// <value>The second.</value>
			public string second { get; set; }

			/// <summary>
			/// Gets or sets the money.
			/// </summary>
			/// <value>The money.</value>
			public string money { get; set; }

			/// <summary>
			/// Init this instance.
			/// </summary>
			public void Init()
			{
				act = "act";
				imei = "imei";
				second = "second";
				money = "money";
			}
		}

		// The analytics server: MAGNETISM_ANALYTICS_URL, else a stand-in server on this machine.
		private static string ServerURL { get { return Environment.GetEnvironmentVariable("MAGNETISM_ANALYTICS_URL") ?? "http://127.0.0.1:10010/q"; } }
		private bool initialized;
		private System.DateTime inTime;
        private Field field;
		private NotificationController ncCtr;

		/// <summary>
		/// The instance.
		/// </summary>
		public static DJTJMgr Instance = null;

		private void Awake()
		{
			Instance = this;
			ncCtr = gameObject.GetComponent<NotificationController>();
		}

		private string deviceID = string.Empty;
		
		/// <summary>
		/// 进入游戏
		/// </summary>
		public void InGame(string deviceid)
		{
			if (!initialized)
			{
				if (Application.platform == RuntimePlatform.WindowsEditor)
				{
					deviceID = "000000000000000000";
				}
				else
				{
					deviceID = deviceid;
				}
				field = new Field();
				field.Init();
				initialized = true;
			}
			inTime = DateTime.Now;

			var form = new Dictionary<string, string>();
			form.Add(field.act, "in");
			form.Add(field.imei, deviceID);
			StartCoroutine(PostData(form));
		}

		/// <summary>
		/// 离开游戏
		/// </summary>
		public void OutGame()
		{
			if (!initialized)
			{
				Debug.LogError("Not initialized!");
				return;
			}
			TimeSpan span = DateTime.Now - inTime;
			float gameTime = (float)span.TotalSeconds;

			var form = new Dictionary<string, string>();
			form.Add(field.act, "out");
			form.Add(field.imei, deviceID);
			form.Add(field.second, gameTime.ToString());
            PostData_NotCoroutine(form);
		}

		/// <summary>
		/// 用户充值
		/// </summary>
		public void Purchase(float money)
		{
			if (!initialized)
			{
				Debug.LogError("Not initialized!");
				return;
			}
			money *= 100;
			var form = new Dictionary<string, string>();
			form.Add(field.act, "pay");
			form.Add(field.imei, deviceID);
			form.Add(field.money, ((int)money).ToString());
			StartCoroutine(PostData(form));
		}

		/// <summary>
		/// 用户为物品购买
		/// </summary>
		public void Consume()
		{
			if (!initialized)
			{
				Debug.LogError("Not initialized!");
				return;
			}
			var form = new Dictionary<string, string>();
			form.Add(field.act, "buy");
			form.Add(field.imei, deviceID);
			StartCoroutine(PostData(form));
		}

		/// <summary>
		/// 使用WWW向服务器发送数据
		/// </summary>
		/// <returns>The data.</returns>
		/// <param name="post">Post.</param>
		/// <param name="URL">URL.</param>
		/// <param name="result">Result.</param>
		public IEnumerator PostData(Dictionary<string, string> post, string URL = null, Action<string> result = null)
		{
			WWWForm form = new WWWForm();
			foreach(KeyValuePair<string, string> post_arg in post)
			{
				form.AddField(post_arg.Key, post_arg.Value);
			}
			string url = string.IsNullOrEmpty(URL) ? ServerURL : URL;
			WWW www = new WWW(url, form);
			yield return www;
			if (result == null)
			{
				www.Dispose();
				yield break;
			}
			if(!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError(www.error);
				result("-2");
			}
			else{
				result(www.text);
			}
			www.Dispose();
		}

        // 不能启动协助.
        private void PostData_NotCoroutine(Dictionary<string, string> post, string URL = null, Action<string> result = null)
        {
            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> post_arg in post)
            {
                form.AddField(post_arg.Key, post_arg.Value);
            }

            string url = string.IsNullOrEmpty(URL) ? ServerURL : URL;
            WWW www = new WWW(url, form);
        }

		private void OnDestroy()
		{
			Instance = null;
		}
	}

}
