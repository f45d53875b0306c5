/*
 * Keeps one persistent manager that signs in the player with a web server, browses, uploads,
 * downloads and votes on levels, and stores player data and level files on disk. Awake either
 * registers or logs in, and a successful register leads on to activate and then login, which
 * supplies the session id (sid) and tkn used by later calls. Every request runs as a coroutine
 * whose reply is parsed into ServerData and handled in WaitForRequest according to a request name
 * string. Calls that need a session first start a login, then AfterLogin runs them again once sid
 * is set. Player data lives in player.dat and levels are .lvl files under path, with downloaded
 * ones in the Download/ subfolder.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.Security.Cryptography;

public class LevelFileManager : MonoBehaviour
{

	# region Variables

	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened manager.
	/// </summary>
	public static LevelFileManager Instance;

	public string url = "https://api.levels.example/";

	//////////////////////////////////////////////////////////////////////////////////////

	public ServerData dataRecieved;

	/// <summary>
	/// DownloadLevel adds each download enumerator here; nothing in this class removes them.
	/// </summary>
	public List<System.Collections.IEnumerator> downloadCoroutines = new List<System.Collections.IEnumerator>();

	public UserLevelsList userLevelsList;

	/// <summary>
	/// build_token puts this value between the joined strings and appends it in every hashing
	/// round, so the server has to use the same value for tokens to match.
	/// </summary>
	private string PRIVATE_KEY = "YOUR_PRIVATE_KEY";

	/// <summary>
	/// Set in Awake to the documents folder plus "/"; every file path here is made by plain
	/// concatenation onto it, so the trailing slash is needed.
	/// </summary>
	public string path;

	/// <summary>
	/// Shape of every server reply, read by JsonUtility through matching field names: d carries
	/// data, and m.e carries error codes.
	/// </summary>
	[Serializable]
	public class ServerData
	{

		public d d = new d();

		public m m = new m();

	}

	[Serializable]
	public class m
	{

		public int fuckingUnity;

		/// <summary>
		/// A non-empty array makes WaitForRequest treat the reply as failed.
		/// </summary>
		public int[] e;

		public string[] s;

	}

	[Serializable]
	public class d
	{

		public int fuckingUnity;

		public int uid;

		public string pass;

		public int u;

		public string tkn;

		public string sid;

		public int pages;

		public int page;

		public int limit;

		public int count;

		public files[] files;

		/// <summary>
		/// Downloaded levels, newest first; SaveData persists this list, and the MainMenu scene
		/// load shows it in the Favourite list.
		/// </summary>
		public List<files> loadedUserLevels = new List<files>();

		public session session = new session();

	}

	[Serializable]
	public class files
	{

		public string level_name;

		public string level_ID;

		public string file_link;

		public string votes_now;

		public int id;

		public string created;

		public string author_id;

		public string filename;

		public float vote;

		public int vote_qty;

		public string filelink;

		public float bestTime;	

	}

	[Serializable]
	public class session
	{

		public string key;

	}

	# endregion

	# region INITIALIZATION
	// Use this for initialization
	void Awake()
	{

		// Create singleton instance
		Instance = this;

		// Don't destroy
		DontDestroyOnLoad(gameObject);

		// Load server connection hub
		SceneManager.LoadScene(1, LoadSceneMode.Additive);

		// LoadScene finishes in a later frame, so subscribing after the call still catches the
		// scene it loads.
		SceneManager.sceneLoaded += SceneManager_sceneLoaded;

		// Set path
		path = BinarySaver.pathForDocumentsFile(string.Empty) + "/";

		// Initialize server data
		dataRecieved = new ServerData();

		// Player starts
		if (BinarySaver.Exist(path + "player.dat"))
		{
			// SaveData writes only uid, pass and loadedUserLevels, so after loading sid and tkn
			// are empty and a login is needed.
			dataRecieved.d = (d)BinarySaver.Load(path + "player.dat");
			// An empty pass means registration never completed.
			if (string.IsNullOrEmpty(dataRecieved.d.pass))	// Player creation
			{
				Debug.Log("Register new player");
				PlayerRegister();
			}
			else // Data exist player
			{
				// Player login
				PlayerLogin();
			}

		}
		else
		{
			// Player creation
			PlayerRegister();
		}

	}

	/// <summary>
	/// Runs on every scene load but acts only on MainMenu, finding the list by hierarchy path and
	/// re-adding each stored download to the Favourite list, because that list is rebuilt with the
	/// scene.
	/// </summary>
	void SceneManager_sceneLoaded(Scene scene, LoadSceneMode loadMode)
	{
		if (scene.name == "MainMenu")
		{
			userLevelsList = GameObject.Find("MainCanvas").transform.Find("UserCreatedPanel/List").GetComponent<UserLevelsList>();

			// Check if any level loaded already
			for (int i = 0; i < dataRecieved.d.loadedUserLevels.Count; i++)
			{
				var item = dataRecieved.d.loadedUserLevels[i];
				userLevelsList.AddElement(
					UserLevelsList.CurrentList.Favourite,
					item.id,
					item.level_name,
					item.vote,
					item.vote_qty,
					item.filename,
					item.created,
					item.filelink,
					item.bestTime
				);
			}
		}
	}
	# endregion

	# region SERVER_LOGIN
	/// <summary>
	/// On success WaitForRequest saves the reply and calls PlayerActivate, which in turn leads to
	/// PlayerLogin.
	/// </summary>
	public void PlayerRegister()
	{

		Debug.Log("Register new player");

		// Create the form
		WWWForm form = new WWWForm();

		// Fill the form
		form.AddField("device-id", SystemInfo.deviceUniqueIdentifier);
		form.AddField("token", registerToken(SystemInfo.deviceUniqueIdentifier));

		// Sending form
		WWW temp = new WWW(url + "player/register", form);

		StartCoroutine(WaitForRequest(temp, "register"));
	}

	/// <summary>
	/// Needs uid and pass from registration, so without a pass it registers instead.
	/// </summary>
	public void PlayerActivate()
	{

		if (string.IsNullOrEmpty(dataRecieved.d.pass))
		{
			Debug.Log("Not Registered");
			PlayerRegister();
			return;
		}
		else
		{
			Debug.Log("Activate player");
		}

		// Create the form
		WWWForm form = new WWWForm();

		// Fill the form
		form.AddField("device-id", SystemInfo.deviceUniqueIdentifier);
		form.AddField("token", activateToken(dataRecieved.d.uid + string.Empty, dataRecieved.d.pass, SystemInfo.deviceUniqueIdentifier));
		form.AddField("uid", dataRecieved.d.uid);
		form.AddField("pass", dataRecieved.d.pass);

		// Sending form
		WWW temp = new WWW(url + "player/activate", form);

		StartCoroutine(WaitForRequest(temp, "activate"));
	}

	/// <summary>
	/// Its reply, merged in WaitForRequest, provides the sid and tkn that list, upload and vote
	/// requests need.
	/// </summary>
	public void PlayerLogin()
	{

		if (string.IsNullOrEmpty(dataRecieved.d.pass))
		{
			Debug.Log("Not Registered");
			PlayerRegister();
			return;
		}
		else
		{
			Debug.Log("Login player");
		}

		// Create the form
		WWWForm form = new WWWForm();

		// Fill the form
		form.AddField("token", loginToken(dataRecieved.d.uid + string.Empty, dataRecieved.d.pass));
		form.AddField("uid", dataRecieved.d.uid);
		form.AddField("pass", dataRecieved.d.pass);

		// Sending form
		WWW temp = new WWW(url + "player/login", form);

		StartCoroutine(WaitForRequest(temp, "login"));
	}

	/// <summary>
	/// Without a session this logs in and queues the same call through AfterLogin. The current tab
	/// picks the sort order and request name, list1 for New, list2 for Top and list3 for Search,
	/// and WaitForRequest uses that name to fill the matching list.
	/// </summary>
	public void LevelList(int page = 1, string searchWord = "")
	{

		if (string.IsNullOrEmpty(dataRecieved.d.sid))
		{
			Debug.Log("No Login");
			PlayerLogin();
			StartCoroutine(AfterLogin(() => LevelList(page, searchWord)));
			return;
		}
		else
		{
			Debug.Log("Retrieving list");
		}

		userLevelsList.NextPage();

		// Create the form
		WWWForm form = new WWWForm();

		// Fill the form
		string requestName = string.Empty;
		if (userLevelsList.currentList == UserLevelsList.CurrentList.New)
		{

			form.AddField("token", listToken(dataRecieved.d.tkn, dataRecieved.d.uid + string.Empty));
			form.AddField("order_by[1][created]", "desc");

			requestName = "list1";
		}
		else if (userLevelsList.currentList == UserLevelsList.CurrentList.Top)
		{

			form.AddField("token", listToken(dataRecieved.d.tkn, dataRecieved.d.uid + string.Empty));
			form.AddField("order_by[3][vote]", "desc");

			requestName = "list2";
		}
		else if (userLevelsList.currentList == UserLevelsList.CurrentList.Search)
		{

			form.AddField("token", listToken(dataRecieved.d.tkn, dataRecieved.d.uid + string.Empty));
			form.AddField("order_by[3][vote]", "desc");
			form.AddField("search", searchWord.Trim());

			requestName = "list3";
		}

		// Keeps the form's own headers, such as its content type, and adds the session cookie that
		// the server reads.
		Dictionary<string, string> headers = form.headers;

		headers["Cookie"] = "session=" + dataRecieved.d.sid;

		// Sending form
		WWW temp = new WWW(url + "file/catalog?page=" + page, form.data, headers);

		StartCoroutine(WaitForRequest(temp, requestName));
	}

	/// <summary>
	/// Sends an empty form only to test the session; its reply goes through the default case of
	/// WaitForRequest.
	/// </summary>
	public void Check()
	{

		if (string.IsNullOrEmpty(dataRecieved.d.sid))
		{
			Debug.Log("You have to login");
			return;
		}

		// Create the form
		WWWForm form = new WWWForm();

		// Fill the form
		form.AddField("empty", string.Empty);

		Dictionary<string, string> headers = form.headers;
		headers["Cookie"] = "session=" + dataRecieved.d.sid;

		// Sending form
		WWW temp = new WWW(url + "player/check_login", form.data, headers);

		StartCoroutine(WaitForRequest(temp, "check"));
	}

	/// <summary>
	/// Sends the level now open in Level.Instance as binary form data; the result reaches
	/// LevelEditor through LevelUploaded or LevelNotUploaded.
	/// </summary>
	public void UploadLevel(string levelName)
	{

		if (string.IsNullOrEmpty(dataRecieved.d.sid))
		{
			Debug.Log("No Login");
			PlayerLogin();
			StartCoroutine(AfterLogin(() => UploadLevel(levelName)));
			return;
		}
		else
		{
			Debug.Log("Uploading level");
		}

		byte[] data = BinarySaver.GetBinary(Level.Instance.level);

		// Create the form
		WWWForm form = new WWWForm();

		// Fill the form
		form.AddBinaryData("new-level", data);
		form.AddField("level-name", levelName);
		form.AddField("save_as", levelName);
		form.AddField("token", uploadToken(dataRecieved.d.tkn, dataRecieved.d.uid + string.Empty));

		Dictionary<string, string> headers = form.headers;

		headers["Cookie"] = "session=" + dataRecieved.d.sid;

		// Sending form
		WWW temp = new WWW(url + "file/upload", form.data, headers);

		StartCoroutine(WaitForRequest(temp, "upload"));
	}

	/// <summary>
	/// Needs no session; link is appended to url. The tab is captured now, so the finished download
	/// is reported to the list that was active when it started.
	/// </summary>
	public void DownloadLevel(string link, int levelIndex, int id, string levelName, float vote, int voteCount)
	{

		Debug.Log("Downloading level");

		WWW temp = new WWW(url + link);

		var cr = WaitForDownload(temp, link, levelIndex, id, levelName, vote, voteCount, userLevelsList.currentList);

		downloadCoroutines.Add(cr);

		StartCoroutine(cr);
	}

	/// <summary>
	/// Without a session this logs in and queues the same vote through AfterLogin.
	/// </summary>
	public void VoteLevel(int vote, int id)
	{

		if (string.IsNullOrEmpty(dataRecieved.d.sid))
		{
			Debug.Log("No Login");
			PlayerLogin();
			StartCoroutine(AfterLogin(() => VoteLevel(vote, id)));
			return;
		}
		else
		{
			Debug.Log("Voting level");
		}

		// Create the form
		WWWForm form = new WWWForm();

		// Fill the form
		form.AddField("token", voteToken(dataRecieved.d.tkn, dataRecieved.d.uid + string.Empty, id + string.Empty, vote + string.Empty));
		form.AddField("vote", vote);
		form.AddField("file_id", id);

		Dictionary<string, string> headers = form.headers;

		headers["Cookie"] = "session=" + dataRecieved.d.sid;

		// Sending form
		WWW temp = new WWW(url + "file/vote", form.data, headers);

		StartCoroutine(WaitForRequest(temp, "vote"));
	}

	// Sends a request again once a login has given the session it needs.
	private System.Collections.IEnumerator AfterLogin(Action request)
	{
		while (string.IsNullOrEmpty(dataRecieved.d.sid))
			yield return null;

		request();
	}

	/// <summary>
	/// Central reply handler. A transport error retries the register, activate or login steps or
	/// reports a failed upload. A reply with error codes stops early. Otherwise the request name
	/// picks how the reply updates dataRecieved, the lists or the editor.
	/// </summary>
	private System.Collections.IEnumerator WaitForRequest
	(WWW www, string request, int levelIndex = 0)
	{

		// Wait for download to complete
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("WWW Error: " + www.error);
			// Register, activate and login try again after a pause, not in a tight loop.
			if (request == "register" || request == "activate" || request == "login")
				yield return new WaitForSeconds(5f);
			switch (request)
			{
				case "register":
					PlayerRegister();
					break;
				case "activate":
					PlayerActivate();
					break;
				case "login":
					PlayerLogin();
					break;
				case "upload":
					LevelEditor.Instance.LevelNotUploaded();
					break;
				case "vote":

					break;
				default:
					break;
			}
		}
		else
		{

			Debug.Log(www.text);

			ServerData tempData = new ServerData();

			if (request != "download")
			{

				try
				{
					// Parsing into a separate object lets errors be checked before dataRecieved is
					// changed.
					tempData = JsonUtility.FromJson<ServerData>(www.text);
				}
				catch (Exception e)
				{
					Debug.Log("This damn error : " + e);
					if (request == "upload")
						LevelEditor.Instance.LevelNotUploaded();
					yield break;
				}

				if (tempData.m.e.Length != 0)
				{
					if (tempData.m.e.Length != 0)
					{

						for (int i = 0; i < tempData.m.e.Length; i++)
						{
							switch (tempData.m.e[i])
							{
								case 0:
									
									// Code 0 starts a new login.
									PlayerLogin();
								
									break;
								case 1:
								case 2:
								case 3:
								case 4:
								case 5:
									
									Debug.Log("Report a bug! Message : " + tempData.m.e[i]); 
								
									break;
								case 6:

									break;
								case 7:

									break;
								case 8:

									break;
								case 9:

									break;
								case 10:

									break;
								default:
									break;
							}
						}
					}
					if (request == "upload")
						LevelEditor.Instance.LevelNotUploaded();
					yield break;
				}
					
			}

			switch (request)
			{
				case "register":

					// Merges the reply into dataRecieved so the new uid and pass can be saved
					// before activation.
					JsonUtility.FromJsonOverwrite(www.text, dataRecieved);

					SaveData();

					PlayerActivate();

					break;

				case "activate":

					JsonUtility.FromJsonOverwrite(www.text, dataRecieved);

					PlayerLogin();

					break;

				case "login":

					JsonUtility.FromJsonOverwrite(www.text, dataRecieved);

					break;
				case "list1":

					JsonUtility.FromJsonOverwrite(www.text, dataRecieved);

					// Each file from the reply is added to the New tab, then the list is
					// refreshed.
					for (int i = 0; i < dataRecieved.d.files.Length; i++)
					{
						var item = dataRecieved.d.files[i];
						userLevelsList.AddElement(
							UserLevelsList.CurrentList.New,
							item.id,
							item.level_name,
							item.vote,
							item.vote_qty,
							item.filename,
							item.created
						);
					}
					userLevelsList.UpdateList(UserLevelsList.CurrentList.New, true);

					break;

				case "list2":

					JsonUtility.FromJsonOverwrite(www.text, dataRecieved);
					for (int i = 0; i < dataRecieved.d.files.Length; i++)
					{
						var item = dataRecieved.d.files[i];
						userLevelsList.AddElement(
							UserLevelsList.CurrentList.Top,
							item.id,
							item.level_name,
							item.vote,
							item.vote_qty,
							item.filename,
							item.created
						);
					}
					userLevelsList.UpdateList(UserLevelsList.CurrentList.Top, true);

					break;
				case "list3":

					JsonUtility.FromJsonOverwrite(www.text, dataRecieved);
					for (int i = 0; i < dataRecieved.d.files.Length; i++)
					{
						var item = dataRecieved.d.files[i];
						userLevelsList.AddElement(
							UserLevelsList.CurrentList.Search,
							item.id,
							item.level_name,
							item.vote,
							item.vote_qty,
							item.filename,
							item.created
						);
					}
					userLevelsList.UpdateList(UserLevelsList.CurrentList.Search, true);

					break;
				case "upload":

					tempData = new ServerData();

					tempData = JsonUtility.FromJson<ServerData>(www.text);

					if (tempData.m.e.Length == 0)
					{

						LevelEditor.Instance.LevelUploaded();

					}
					else
					{

						LevelEditor.Instance.LevelNotUploaded();

					}

					break;

			case "vote":

					InGameController.Instance.RateSuccessful ();

					break;

			default:
				break;
		}

		}

	}

	/// <summary>
	/// Turns the downloaded bytes back into a level, saves it under Download/, tells the list which
	/// row finished, records it at the front of loadedUserLevels and saves player data; a failed
	/// download is only logged.
	/// </summary>
	private System.Collections.IEnumerator WaitForDownload
	(WWW www, string link, int levelIndex, int id, string levelName, float vote, int voteCount, UserLevelsList.CurrentList list)
	{

		// Wait for download to complete
		yield return www;

		// check for errors
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("WWW Error: " + www.error);
		}
		else
		{

			Level.LevelClass newLevel = new Level.LevelClass();

			newLevel = (Level.LevelClass)BinarySaver.GetObject(www.bytes);
			// The name from the download becomes a file name: no folders in it.
			newLevel.name = System.IO.Path.GetFileName(newLevel.name);

			SaveLevel(newLevel, "Download/");

			// levelIndex is the row the list reported when the download began.
			userLevelsList.DownloadFinished(levelIndex, "Download/" + newLevel.name, list);

			files loadingFile = new files();

			loadingFile.level_name = levelName;
			loadingFile.id = id;
			loadingFile.filename = link;
			loadingFile.vote = vote;
			loadingFile.vote_qty = voteCount;
			loadingFile.filelink = "Download/" + newLevel.name;

			dataRecieved.d.loadedUserLevels.Insert(0, loadingFile);

			SaveData();
		}
	}


	# endregion

	# region SAVE/LOAD_FILES
	/// <summary>
	/// Writes only uid, pass and the downloaded-level list, so the session (sid, tkn) is never
	/// stored and each start has to log in.
	/// </summary>
	public void SaveData()
	{

		ServerData tempData = new ServerData();

		tempData.d.uid = dataRecieved.d.uid;
		tempData.d.pass = dataRecieved.d.pass;
		tempData.d.loadedUserLevels = dataRecieved.d.loadedUserLevels;

		BinarySaver.Save(tempData.d, path + "player.dat");
	}

	/// <summary>
	/// A stored 0 counts as no time yet, and otherwise the lower time wins: stored 42.5 and new 40
	/// gives 40, stored 0 and new 55 gives 55. Player data is saved even when no entry matches.
	/// </summary>
	public void SaveBestTime(float bestTime, int levelID)
	{

		for (int i = 0; i < dataRecieved.d.loadedUserLevels.Count; i++)
		{
			if (dataRecieved.d.loadedUserLevels[i].id == levelID)
			{
				if (dataRecieved.d.loadedUserLevels[i].bestTime == 0 || dataRecieved.d.loadedUserLevels[i].bestTime > bestTime)
					dataRecieved.d.loadedUserLevels[i].bestTime = bestTime;
				break;
			}
		}

		SaveData();

	}

	/// <summary>
	/// The file is path + folder + name + ".lvl"; folder "Download/" and name "x" give path +
	/// "Download/x.lvl", so folder must end with a slash.
	/// </summary>
	public void SaveLevel(Level.LevelClass level, string folder = "")
	{

		string path2 = "" + path;

		if (!string.IsNullOrEmpty(folder))
			path2 += folder;

		Debug.Log(path2);

		BinarySaver.Save(level, path2 + level.name + ".lvl");

		Debug.Log("Level : '" + level.name + ".lvl' saved.");
	}

	/// <summary>
	/// fileName is relative to path and given without the extension.
	/// </summary>
	public void LoadLevel(string fileName)
	{
		Level.Instance.level = new Level.LevelClass();
		Level.Instance.level = (Level.LevelClass)BinarySaver.Load(path + fileName + ".lvl");
		Debug.Log("Level : '" + fileName + ".lvl' loaded.");
	}

	public void LoadResourcesLevel(string fileName = "Levels/Def/default")
	{
		Level.Instance.level = new Level.LevelClass();
		Level.Instance.level = (Level.LevelClass)BinarySaver.LoadResources(fileName);
		Debug.Log("Level : '" + fileName + "' loaded.");
	}

	/// <summary>
	/// The name is "-", then year, month, day, 12-hour hour, minute, second and AM/PM designator,
	/// then the location letter, so two levels made in the same second get the same name.
	/// </summary>
	public string CreateLevel()
	{
		Level.LevelClass tempLevel = (Level.LevelClass)BinarySaver.LoadResources("Levels/Def/default");

		Debug.Log("Default Level Loaded");

		string locationCode = GetLevelLocationCode(tempLevel);

		tempLevel.name = string.Format("-{0:yyyyMMddhhmmsstt}", DateTime.Now) + locationCode;

		SaveLevel(tempLevel);

		return tempLevel.name;
	}
	# endregion

	# region GET_FILES_AND_FOLDERS

	/// <summary>
	/// Unlike the other file calls, no ".lvl" is added here, so the caller passes the full file
	/// name.
	/// </summary>
	public void DeleteLevel(string levelName)
	{

		BinarySaver.Delete(path + levelName);

	}

	public void ChangeLevelName(string oldName, string newName)
	{

		BinarySaver.Rename(path + oldName + ".lvl", path + newName + ".lvl");

	}

	public List<string> GetLevelsInDirectory()
	{

		return BinarySaver.GetFiles(path, "*.lvl");

	}

	public List<string> GetLevelsInResources(string folderPath)
	{

		return BinarySaver.GetTextResources(folderPath);

	}


	# endregion


	# region UTILITY_FUNCTIONS

	/// <summary>
	/// Locations other than Desert, Arctic and Forest give an empty code.
	/// </summary>
	public string GetLevelLocationCode(Level.LevelClass level)
	{

		string code = string.Empty;

		switch (level.levelLocation)
		{
			case Level.LevelLocation.Desert:
				code = "D";
				break;
			case Level.LevelLocation.Arctic:
				code = "A";
				break;
			case Level.LevelLocation.Forest:
				code = "F";
				break;
			default:
				break;
		}

		return code;

	}


	/// <summary>
	/// Starts from the strings joined with PRIVATE_KEY between them. For each string in order it
	/// SHA-512 hashes the running value plus that string plus the key. It then hashes the value
	/// joined with its own MD5, and finally runs two more SHA-512 rounds with the key appended. The
	/// result is 128 lowercase hex characters, and it changes if the order of strings changes, so
	/// the server must use the same order.
	/// </summary>
	protected string build_token(string[] strings)
	{

		// join the strings and PRIVATE_KEY together
		string rollingHash = string.Join(PRIVATE_KEY, strings);

		foreach (var str in strings)
		{
			rollingHash = ComputeHashNoSalt(rollingHash + str + PRIVATE_KEY, new SHA512Managed());
		}

		// main hash algo
		rollingHash = ComputeHashNoSalt(
		    rollingHash + ComputeHashNoSalt(
			rollingHash, new MD5CryptoServiceProvider()
		    ), new SHA512Managed()
		);

		// robustness
		rollingHash = ComputeHashNoSalt(rollingHash + PRIVATE_KEY, new SHA512Managed());

		// make it real robust
		rollingHash = ComputeHashNoSalt(rollingHash + PRIVATE_KEY, new SHA512Managed());

		return rollingHash;
	}

	/// <summary>
	/// Each token method fixes the order of its strings, and the server has to build the same array
	/// to verify the token.
	/// </summary>
	private string registerToken(string deviceID)
	{
		string returnToken = build_token(new string[]{
		    "REGISTER_SALT_1", deviceID, "REGISTER_SALT_2",
		    "REGISTER_SALT_3"
		});

		return returnToken;
	}

	private string activateToken(string uid, string pass, string deviceID)
	{

		string returnToken = build_token(new string[]{
		    "ACTIVATE_SALT_1", pass, "ACTIVATE_SALT_2",
		    "ACTIVATE_SALT_3", uid, "ACTIVATE_SALT_4",
		    "ACTIVATE_SALT_5", deviceID, "activate"
		});

		return returnToken;

	}

	private string loginToken(string uid, string pass)
	{

		string returnToken = build_token(new string[]{
		    "LOGIN_SALT_1", uid, "LOGIN_SALT_2",
		    "LOGIN_SALT_3", pass, "LOGIN_SALT_4"
		});
		return returnToken;

	}

	private string listToken(string tkn, string uid)
	{

		return
			build_token(
			    new string[] { "LIST_SALT_1", "browse", tkn, "catalog", uid, "LIST_SALT_2" }
			);

	}

	private string voteToken(string tkn, string uid, string file_id, string vote)
	{

		return
			build_token(new string[]
			{
			    "vote", "VOTE_SALT_1", tkn, "save", uid, "VOTE_SALT_2", file_id, "VOTE_SALT_3", vote
			});
	}

	private string uploadToken(string tkn, string uid)
	{

		return
			build_token(
			    new string[] { "file", "token", tkn, "save", uid, "UPLOAD_SALT" }
			);
	}

	/// <summary>
	/// Salt bytes come first, then the UTF-8 input; the hash comes back as lowercase hex without
	/// dashes.
	/// </summary>
	public static string ComputeHash(string input, HashAlgorithm algorithm, Byte[] salt)
	{
		Byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);

		// Combine salt and input bytes
		Byte[] saltedInput = new Byte[salt.Length + inputBytes.Length];
		salt.CopyTo(saltedInput, 0);
		inputBytes.CopyTo(saltedInput, salt.Length);

		Byte[] hashedBytes = algorithm.ComputeHash(saltedInput);
		return BitConverter.ToString(hashedBytes).Replace("-", "").ToLower();
	}

	public static string ComputeHashNoSalt(string input, HashAlgorithm algorithm)
	{
		Byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);

		Byte[] hashedBytes = algorithm.ComputeHash(inputBytes);

		return BitConverter.ToString(hashedBytes).Replace("-", "").ToLower();
	}

	/// <summary>
	/// Unlike the string overload, this returns BitConverter's uppercase hex with dashes between
	/// bytes.
	/// </summary>
	public static string ComputeHashNoSalt(Byte[] input, HashAlgorithm algorithm)
	{

		Byte[] hashedBytes = algorithm.ComputeHash(input);

		return BitConverter.ToString(hashedBytes);
	}
	# endregion

	/// <summary>
	/// Builds a new array one element longer with the item last; original is left unchanged.
	/// </summary>
	public T[] AddItemToArray<T>(T[] original, T itemToAdd)
	{
		T[] newArr = new T[original.Length + 1];
		for (int i = 0; i < original.Length; i++)
			newArr[i] = original[i];
		newArr[newArr.Length - 1] = itemToAdd;
		return newArr;
	}

}
