/*
 * Keeps the player's progress in PlayerModel in step with one Parse object per user, found by the
 * stored username. Logging in, or calling UpdateCloudData while signed in, loads that object.
 * HandlePlayerCloudData then merges it into local data by keeping the larger value of each field,
 * dictionary entry and list slot, binds the merged data back and saves it. When no object exists,
 * or right after a successful sign-up, a new object is built from local data and saved. Each
 * network step first disables the scene's EventSystem and EasyTouch objects, and failures go
 * through TryConnectAgain, which shares one retry counter across register, login, load and save.
 */
namespace DalneLio.Magnetism
{
    using Parse;

    using System;

    using System.Collections;

    using System.Collections.Generic;

    using System.Linq;

    using System.Threading.Tasks;

    using UnityEngine;

    /// <summary>
    /// 管理数据和云端交互的接口.
    /// </summary>
    public class CloudDataManager
    {
        /// <summary>
        /// Parse class name of the player-data objects; it is used both to query existing objects
        /// and to create new ones, so the two must match.
        /// </summary>
        private const string PlayerDataObject = "PlayerDataObject";

        /// <summary>
        /// 玩家名字的名字.
        /// </summary>
        private const string PlayerUserNameKey = "PlayerUserNameKey";

        /// <summary>
        /// 系统重试 等待时长.
        /// </summary>
        private const float DelayTime = 1;

        /// <summary>
        /// 重试次数.
        /// </summary>
        private const int WaitLimitTimes = 1;

        // 连接类型.
        private enum CONNECT_TYPE
        {
            /// <summary>
            /// Tells TryConnectAgain which call to repeat after a failed request.
            /// </summary>
            REGISTER_TYPE,
            LOGIN_TYPE,
            Load_TYPE,
            SAVE_TYPE,
        }

        /// <summary>
        /// 单例的CloudDataManager.
        /// </summary>
        private static CloudDataManager instance;

        /// <summary>
        /// 等待的次数.
        /// </summary>
        private int WaitTimes = 0;

        /// <summary>
        /// Cached references to the objects ShowBlock disables to stop input; the cache matters
        /// because GameObject.Find does not return inactive objects, so HideBlock could not find
        /// them again once they were switched off.
        /// </summary>
        private GameObject EventSystemObject;
        private GameObject EasyTouchObject;

        /// <summary>
        /// Lazily creates the single manager on first access through InitCloudDataController.
        /// </summary>
        public static CloudDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    CloudDataManager.InitCloudDataController();
                }

                return instance;
            }
        }

        /// <summary>
        /// Creates the instance only when none exists, so repeated calls keep the same manager and
        /// its retry counter.
        /// </summary>
        public static void InitCloudDataController()
        {
            if (instance == null)
            {
                instance = new CloudDataManager();
            }
        }

        /// <summary>
        /// 更新云端上数据.
        /// </summary>
        /// <param name="PopDlgAction">Pop dlg action.</param>
        public void UpdateCloudData(Action PopDlgAction = null)
        {
            // With a signed-in user the cloud copy is loaded, merged and re-saved; otherwise the
            // dialog is shown and a fresh account is signed up.
            if (ParseUser.CurrentUser != null)
            {
                LoadDataFromCloud(PlayerDataObject, HandlePlayerCloudData);
            }
            else
            {
                DisplayUtil.ShowOKCancelWindow("Notify_RegisterOrLogin", PopDlgAction, null, null);
                // An account of this device's own, which Parse keeps logged in.
                RegisterUser(Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N"));
            }
        }

        /// <summary>
        /// Merge first, then save the same object with the merged local data bound onto it, so the
        /// cloud ends up holding the larger of each value.
        /// </summary>
        private void HandlePlayerCloudData(ParseObject dataObject)
        {
            CompareLocalData(dataObject);
            SaveToCloud(dataObject);
        }

        /// <summary>
        /// 把两个字段拼成一个dictionary.
        /// </summary>
        /// <returns>The dictionary.</returns>
        /// <param name="key1">Key1.</param>
        /// <param name="key2">Key2.</param>
        /// <param name="dataObject">Data object.</param>
        private Dictionary<int, int> ParseDictionary(string key1, string key2, ParseObject dataObject)
        {
            Dictionary<int, int> dic = new Dictionary<int, int>();
            List<int> keyList = ParseToIntList(dataObject, key1);
            List<int> valueList = ParseToIntList(dataObject, key2);

            // Pairs keys and values by index only up to the shorter list. For example, keys
            // [101,102,103] and values [3,2] give {101:3, 102:2}. A repeated key makes
            // Dictionary.Add throw.
            for (int i = 0; keyList != null && valueList != null && i < keyList.Count && i < valueList.Count; i++)
            {
                dic.Add(keyList[i], valueList[i]);
            }

            return dic;
        }

        // 从parse中 获取列表数据.
        private List<int> ParseToIntList(ParseObject dataObject, string key)
        {
            object tempObject = null;
            // A missing key, a non-list value or an element that cannot convert all end in an
            // empty list, never null.
            if (dataObject.TryGetValue(key, out tempObject))
            {
                try
                {
                    // Parse hands lists back as List<object> of numbers.
                    return ((IEnumerable)tempObject).Cast<object>().Select(o => Convert.ToInt32(o)).ToList();
                }
                catch
                {
                }
            }

            return new List<int>();
        }

        /// <summary>
        /// 比较本地数据,用高分数数据更新数据.
        /// </summary>
        /// <param name="dataObject">Data object.</param>
        private void CompareLocalData(ParseObject dataObject)
        {
            int cloudMoneyNum = dataObject.Get<int>("MoneyNum");
            int cloudStarNum = dataObject.Get<int>("StarNum");
            int cloudCurrentHealth = dataObject.Get<int>("CurrentHealth");
            int cloudNewSectionMap = dataObject.Get<int>("NewSectionMap");
            int cloudNewDaySection = dataObject.Get<int>("NewDaySection");
            int cloudNewNightSection = dataObject.Get<int>("NewNightSection");

            // 获取字典.
            Dictionary<int, int> cloudDayTimeRecordDic = ParseDictionary("DayTimeRecordDicKeys", "DayTimeRecordDicValues", dataObject);
            Dictionary<int, int> cloudDayStarRecordDic = ParseDictionary("DayStarRecordDicKeys", "DayStarRecordDicValues", dataObject);
            Dictionary<int, int> cloudNightTimeRecordDic = ParseDictionary("NightTimeRecordDicKeys", "NightTimeRecordDicValues", dataObject);
            Dictionary<int, int> cloudNightStarRecordDic = ParseDictionary("NightStarRecordDicKeys", "NightStarRecordDicValues", dataObject);
            List<int> cloudDecorationList = ParseToIntList(dataObject, "DecorationList");
            int cloudCurrentSkinId = dataObject.Get<int>("CurrentSkinId");
            int cloudCurrentClothingId = dataObject.Get<int>("CurrentClothingId");
            int cloudCurrentFingerFXId = dataObject.Get<int>("CurrentFingerFXId");

            // 比较costumzation的状态.
            PlayerModel playerModel = PlayerModel.Instance;
            // Every scalar takes the larger of local and cloud; e.g. local money 50 and cloud 80
            // leave 80. Ids such as CurrentSkinId are merged the same way, so the larger id wins.
            playerModel.MoneyNum = playerModel.MoneyNum > cloudMoneyNum ? playerModel.MoneyNum : cloudMoneyNum;
            playerModel.StarNum = playerModel.StarNum > cloudStarNum ? playerModel.StarNum : cloudStarNum;
            playerModel.CurrentHealth = playerModel.CurrentHealth > cloudCurrentHealth ? playerModel.CurrentHealth : cloudCurrentHealth;
            playerModel.NewSectionMap = playerModel.NewSectionMap > cloudNewSectionMap ? playerModel.NewSectionMap : cloudNewSectionMap;
            playerModel.NewDaySection = playerModel.NewDaySection > cloudNewDaySection ? playerModel.NewDaySection : cloudNewDaySection;
            playerModel.NewNightSection = playerModel.NewNightSection > cloudNewNightSection ? playerModel.NewNightSection : cloudNewNightSection;
            // The merge changes PlayerModel.Instance in place; nothing here writes it to local
            // storage.
            CompareDictionary(playerModel.DayTimeRecordDic, cloudDayTimeRecordDic);
            CompareDictionary(playerModel.DayStarRecordDic, cloudDayStarRecordDic);
            CompareDictionary(playerModel.NightTimeRecordDic, cloudNightTimeRecordDic);
            CompareDictionary(playerModel.NightStarRecordDic, cloudNightStarRecordDic);
            CompareList(playerModel.DecorationList, cloudDecorationList);
            playerModel.CurrentSkinId = playerModel.CurrentSkinId > cloudCurrentSkinId ? playerModel.CurrentSkinId : cloudCurrentSkinId;
            playerModel.CurrentClothingId = playerModel.CurrentClothingId > cloudCurrentClothingId ? playerModel.CurrentClothingId : cloudCurrentClothingId;
            playerModel.CurrentFingerFXId = playerModel.CurrentFingerFXId > cloudCurrentFingerFXId ? playerModel.CurrentFingerFXId : cloudCurrentFingerFXId;
        }

        // 比较两个dictionary的值,取值大的赋值.
        private void CompareDictionary(Dictionary<int, int> localDic, Dictionary<int, int> cloudDic)
        {
            if (cloudDic == null)
            {
                return;
            }

            // The keys are section ids.
            foreach (KeyValuePair<int, int> cloud in cloudDic)
            {
                int local;
                // Result is the union of both key sets with the larger value per key. Local
                // {101:2} and cloud {101:3, 102:1} become {101:3, 102:1}, and local-only keys stay
                // unchanged.
                localDic[cloud.Key] = localDic.TryGetValue(cloud.Key, out local) && local > cloud.Value ? local : cloud.Value;
            }
        }

        // 比较两个List的值,取值大的赋值.
        private void CompareList(List<int> localList, List<int> cloudList)
        {
            if (cloudList == null)
            {
                return;
            }

            int i = 0;
            // Compares slot by slot over the shared length. Local [1,0] with cloud [0,5,7] gives
            // [1,5] here, then the tail appends 7 to make [1,5,7]. A longer local list keeps its
            // extra items.
            for (; i < localList.Count && i < cloudList.Count; i++)
            {
                localList[i] = localList[i] > cloudList[i] ? localList[i] : cloudList[i];
            }

            // 如果云端数据长度更高,则
            if (i < cloudList.Count)
            {
                for (; i < cloudList.Count; i++)
                {
                    localList.Add(cloudList[i]);
                }
            }
        }

        /// <summary>
        /// 把本地数据绑定到Parse的 对像中.
        /// </summary>
        /// <param name="dataObject">Data object.</param>
        private void BindingLocalDataToParse(ParseObject dataObject)
        {
            PlayerModel playerModel = PlayerModel.Instance;

            // 绑定简单的数据
            dataObject["MoneyNum"] = playerModel.MoneyNum;
            dataObject["StarNum"] = playerModel.StarNum;
            dataObject["CurrentHealth"] = playerModel.CurrentHealth;
            dataObject["NewSectionMap"] = playerModel.NewSectionMap;
            dataObject["NewDaySection"] = playerModel.NewDaySection;
            dataObject["NewNightSection"] = playerModel.NewNightSection;

            // 绑定dictionary
            BindingDictionaryToParse(dataObject, playerModel.DayTimeRecordDic, "DayTimeRecordDicKeys", "DayTimeRecordDicValues");
            BindingDictionaryToParse(dataObject, playerModel.DayStarRecordDic, "DayStarRecordDicKeys", "DayStarRecordDicValues");
            BindingDictionaryToParse(dataObject, playerModel.NightTimeRecordDic, "NightTimeRecordDicKeys", "NightTimeRecordDicValues");
            BindingDictionaryToParse(dataObject, playerModel.NightStarRecordDic, "NightStarRecordDicKeys", "NightStarRecordDicValues");
            dataObject["DecorationList"] = playerModel.DecorationList;
            dataObject["CurrentSkinId"] = playerModel.CurrentSkinId;
            dataObject["CurrentClothingId"] = playerModel.CurrentClothingId;
            dataObject["CurrentFingerFXId"] = playerModel.CurrentFingerFXId;
            // Storing the username is what lets the query in LoadDataFromCloud find this object
            // again. This requires a signed-in user.
            dataObject[PlayerUserNameKey] = ParseUser.CurrentUser.Username;
        }

        /// <summary>
        /// 绑定字典.
        /// </summary>
        /// <param name="parseObject">Parse object.</param>
        /// <param name="dic">Dic.</param>
        /// <param name="key1">Key1.</param>
        /// <param name="key2">Key2.</param>
        private void BindingDictionaryToParse(ParseObject parseObject, Dictionary<int, int> dic, string key1, string key2)
        {
            List<int> keyList = new List<int>();
            List<int> valueList = new List<int>();

            // Both lists are filled in the same pass over the dictionary, so index i of the key
            // list always matches index i of the value list.
            foreach (KeyValuePair<int, int> pair in dic)
            {
                keyList.Add(pair.Key);
                valueList.Add(pair.Value);
            }

            parseObject[key1] = keyList;
            parseObject[key2] = valueList;
        }

        /// <summary>
        /// 把本地数据保存到Parse 服务器中.
        /// </summary>
        /// <param name="parseOb">玩家对像.</param>
        private void SaveToCloud(ParseObject parseOb = null, bool needBinding = true)
        {
            // With no object given, a new one is created. That happens on sign-up and when the
            // query finds no cloud copy.
            if (parseOb == null)
            {
                parseOb = new ParseObject(PlayerDataObject);
            }

            // The retry path passes false, because the object was already bound on the first
            // attempt.
            if (needBinding)
            {
                BindingLocalDataToParse(parseOb);
            }

            // The continuation runs on the captured synchronization context, Unity's main thread,
            // so it may touch UI and GameObjects.
            parseOb.SaveAsync().ContinueWith(t =>
                {
                    if (t.IsFaulted || t.IsCanceled)
                    {
                        CoroutineUtil.StartMonoCoroutine(TryConnectAgain(CONNECT_TYPE.SAVE_TYPE, parseOb));
                    }
                    else
                    {
                        // A successful save is where the retry counter resets and input is
                        // re-enabled after load or login.
                        WaitTimes = 0;
                        HideBlock();
                        DisplayUtil.ShowOKWindow("Notify_UpdateSuc", null, null);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext()
            );
        }

        /// <summary>
        /// Loads the data from cloud.
        /// </summary>
        /// <param name="objectName">Object name.</param>
        /// <param name="receiveAction">Receive action.</param>
        public void LoadDataFromCloud(string objectName, Action<ParseObject> receiveAction)
        {
            // Input stays blocked until a later save succeeds or retries run out. The objectName
            // argument is not read; the query always uses PlayerDataObject and the current
            // username.
            ShowBlock();
            var query = ParseObject.GetQuery(PlayerDataObject).WhereEqualTo(PlayerUserNameKey, ParseUser.CurrentUser.Username);
            query.FindAsync().ContinueWith(t =>
                {
                    if (t.IsFaulted || t.IsCanceled)
                    {
                        CoroutineUtil.StartMonoCoroutine(TryConnectAgain(CONNECT_TYPE.Load_TYPE));
                    }
                    else
                    {
                        // With no match, a new object is saved from local data and the loop below
                        // runs zero times. With several matches, each one is passed to
                        // receiveAction.
                        IEnumerable<ParseObject> players = t.Result;
                        if (!players.Any())
                        {
                            // No cloud copy yet: upload the local data.
                            SaveToCloud();
                        }

                        foreach (var player in players)
                        {
                            if (receiveAction != null)
                            {
                                receiveAction(player);
                            }
                        }
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext()
            );
        }

        /// <summary>
        /// Registers the user to server.
        /// </summary>
        public void RegisterUser(string username, string password)
        {
            // Usernames and passwords containing a space are refused before any request is sent.
            if (!CheckStringIsValid(username) || !CheckStringIsValid(password))
            {
                DisplayUtil.ShowOKWindow("Notify_InputVaild", null, null);
                return;
            }

            ShowBlock();
            var user = new ParseUser()
            {
                Username = username,
                Password = password
            };

            // On success the new account gets a fresh player-data object built from local data.
            user.SignUpAsync().ContinueWith(t =>
                {
                    if (t.IsFaulted || t.IsCanceled)
                    {
                        CoroutineUtil.StartMonoCoroutine(TryConnectAgain(CONNECT_TYPE.REGISTER_TYPE, null, username, password));
                    }
                    else
                    {
                        SaveToCloud();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext()
            );
        }

        /// <summary>
        /// 登录到Clould.
        /// </summary>
        /// <param name="username">Username.</param>
        /// <param name="password">Password.</param>
        public void LoginCloud(string username, string password)
        {
            if (!CheckStringIsValid(username) || !CheckStringIsValid(password))
            {
                DisplayUtil.ShowOKWindow("Notify_InputVaild", null, null);
                return;
            }

            ShowBlock();
            // After logging in, the cloud copy is loaded and merged through HandlePlayerCloudData.
            ParseUser.LogInAsync(username, password).ContinueWith(t =>
                {
                    if (t.IsFaulted || t.IsCanceled)
                    {
                        CoroutineUtil.StartMonoCoroutine(TryConnectAgain(CONNECT_TYPE.LOGIN_TYPE, null, username, password));
                    }
                    else
                    {
                        LoadDataFromCloud(PlayerDataObject, HandlePlayerCloudData);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext()
            );
        }

        private IEnumerator TryConnectAgain(CONNECT_TYPE type, ParseObject parseOb = null, string username = null, string pass = null)
        {
            // With WaitLimitTimes at 1, the first failure waits DelayTime of real time, unaffected
            // by timeScale, and repeats once; the next failure shows the error. The counter is
            // shared, so if a login fails, its retry succeeds and the load then fails, the load
            // gets no retry.
            if (WaitTimes < WaitLimitTimes)
            {
                WaitTimes++;
                yield return CoroutineUtil.WaitForRealSeconds(DelayTime);

                if (type == CONNECT_TYPE.REGISTER_TYPE)
                {
                    RegisterUser(username, pass);
                }
                else if (type == CONNECT_TYPE.LOGIN_TYPE)
                {
                    LoginCloud(username, pass);
                }
                else if (type == CONNECT_TYPE.Load_TYPE)
                {
                    LoadDataFromCloud(PlayerDataObject, HandlePlayerCloudData);
                }
                else if (type == CONNECT_TYPE.SAVE_TYPE)
                {
                    // Resends the already-bound object without rebinding local data.
                    SaveToCloud(parseOb, false);
                }
            }
            else
            {
                // Gives up: resets the counter for the next attempt and re-enables input.
                WaitTimes = 0;
                HideBlock();
                DisplayUtil.ShowOKWindow("Notify_RegisterOrLoginFaild", null, null);
            }
        }

        private bool CheckStringIsValid(string str)
        {
            // Only a literal space character makes the string invalid; tabs and the empty string
            // pass.
            if (str.IndexOf(" ") >= 0)
            {
                return false;
            }

            return true;
        }

        private void ShowBlock()
        {
            // Looks the objects up by name only when the cache is empty, while they are still
            // active and therefore findable.
            if (EventSystemObject == null || EasyTouchObject == null)
            {
                EventSystemObject = GameObject.Find("EventSystem");
                EasyTouchObject = GameObject.Find("EasyTouch");
            }

            EventSystemObject.SetActive(false);
            EasyTouchObject.SetActive(false);
        }

        private void HideBlock()
        {
            // Same lookup as ShowBlock; if ShowBlock already cached the objects, this re-enables
            // them.
            if (EventSystemObject == null || EasyTouchObject == null)
            {
                EventSystemObject = GameObject.Find("EventSystem");
                EasyTouchObject = GameObject.Find("EasyTouch");
            }

            EventSystemObject.SetActive(true);
            EasyTouchObject.SetActive(true);
        }
    }
}
