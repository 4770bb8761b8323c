using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Belviro;
using Belviro.Achievements;
using Belviro.Core;
using Belviro.Localisation;
using Belviro.Network.Analytics;
using Belviro.Social.Common;
using Belviro.Social.Facebook;
using Belviro.Social.Facebook.FacebookUnitySDK;
using Belviro.Social.Facebook.Providers;
using Belviro.Social.GameCenter;
using Belviro.Social.GameCircle;
using Belviro.Social.GooglePlay;
using Belviro.Social.Twitter;
using Belviro.Social.Twitter.Providers;
using CrimeLab.Investigation;
using CrimeLab.Investigation.ClueMatcher;
using Prime31;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using Xunit;

namespace CrimeLab.Tests
{
	/// <summary>
	/// GameTest supplies the Load, Add, Until, Click, Logged and Errors members used below; the
	/// class lists IDisposable again so that xUnit's Dispose call after each test maps to the new
	/// Dispose here, which calls base.Dispose last.
	/// </summary>
	public class SocialTests : GameTest, IDisposable
	{
		/// <summary>
		/// Path and query of every request the picture server answered, in arrival order; the
		/// server task adds to it and the test thread reads it, so both sides lock on the list
		/// itself.
		/// </summary>
		private readonly List<string> m_picturesAsked = new List<string>();
		/// <summary>
		/// Stays null unless ServePictures runs; Dispose closes it, and closing is what ends the
		/// server loop.
		/// </summary>
		private HttpListener m_pictureServer;

		/// <summary>
		/// The sign-in services forget the player and answer again, as on a fresh device.
		/// </summary>
		public new void Dispose()
		{
			// These switches are static, so a test that sets Refuse or Offline would otherwise
			// carry over into every later test.
			SignInServices.Refuse = false;
			SignInServices.Offline = false;
			// Drops any session left in the Android plugins, so the next test's first boot starts
			// logged out.
			FacebookAndroid.logout();
			TwitterAndroid.logout();
			// The Game Center test replaces Social.Active with its own platform, so the default
			// backend is restored here.
			Social.Active = new Local();
			GameCircleSocial.Instance.ConfiguredAchievements = new string[0];
			// Some tests switch to the editor or iPhone platform, which decides which provider
			// serves through the m_platforms lists.
			Application.platform = RuntimePlatform.Android;
			WWW.Hosts.Clear();
			// Closing makes the blocked GetContext call throw, which ends the background loop
			// through its catch.
			if (m_pictureServer != null)
			{
				m_pictureServer.Close();
			}
			base.Dispose();
		}

		private List<string> PicturesAsked
		{
			// Returns a copy taken under the lock, so asserts can enumerate it while the server
			// task keeps adding.
			get { lock (m_picturesAsked) { return m_picturesAsked.ToList(); } }
		}

		/// <summary>
		/// Answers picture downloads from these outside hosts with a small server on this machine.
		/// </summary>
		private void ServePictures(params string[] hosts)
		{
			// Port 0 lets the OS pick a free loopback port; the probe is stopped straight away and
			// only its port number is kept for the HttpListener.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			m_pictureServer = new HttpListener();
			// HttpListener prefixes must end in a slash.
			m_pictureServer.Prefixes.Add(address + "/");
			m_pictureServer.Start();
			// Each request is recorded, answered with four fixed bytes and closed; the loop runs
			// until Dispose closes the listener.
			Task.Run(() =>
			{
				try
				{
					while (true)
					{
						// Blocks until the next request arrives.
						var context = m_pictureServer.GetContext();
						lock (m_picturesAsked)
						{
							m_picturesAsked.Add(context.Request.Url.PathAndQuery);
						}
						context.Response.OutputStream.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47 });
						context.Response.Close();
					}
				}
				catch (Exception)
				{
					// The server was closed.
				}
			});
			// Each named host maps to the local address, so the tests can find a download's path,
			// such as the player's picture query, in PicturesAsked.
			foreach (string host in hosts)
			{
				WWW.Hosts[host] = address;
			}
		}

		/// <summary>
		/// The boot scene's services and a social manager, whose providers the builder adds; waits until the manager is ready.
		/// </summary>
		private static T Boot<T>(Action<T> build) where T : SingletonBehaviour
		{
			// Assigned only inside the Load callback, so it is null until Load runs the builder.
			T manager = null;
			Load("Boot", () =>
			{
				// The boot scene's shared services go in first, in the same order on every boot,
				// with the manager after them.
				Add<ApplicationSettingsBehaviour>("ApplicationSettings");
				Add<SetupNetworking>("Networking");
				Add<LocalisationBehaviour>("Localisation");
				Add<TelemetryManager>("Telemetry");
				// The manager's object is named after the type, e.g. "RSFacebookManager".
				manager = Add<T>(typeof(T).Name);
				// The builder adds providers and event handlers before the player loop runs, so
				// handlers see updates made while the manager gets ready.
				build(manager);
			});
			// Fails the test unless IsReady turns true within 20 seconds of player-loop time.
			Assert.True(PlayerLoop.RunUntil(() => manager.IsReady, 20f));
			return manager;
		}

		/// <summary>
		/// Facebook as the game sets it up: the Prime31 provider on Android, the editor's own fake in the editor.
		/// </summary>
		private static RSFacebookManager BootFacebook(Action<RSFacebookManager> listen = null)
		{
			return Boot<RSFacebookManager>(manager =>
			{
				// m_platforms picks the provider for each platform: the Prime31 one on Android,
				// the editor one in either editor; tests choose between them by setting
				// Application.platform.
				manager.gameObject.AddComponent<P31FacebookProvider>().SetField("m_platforms", new[] { RuntimePlatform.Android });
				manager.gameObject.AddComponent<EditorFacebookSDKProvider>().SetField("m_platforms", new[] { RuntimePlatform.WindowsEditor, RuntimePlatform.OSXEditor });
				// listen runs inside the builder, so its handlers are attached before any log-in
				// made during boot.
				if (listen != null)
				{
					listen(manager);
				}
			});
		}

		/// <summary>
		/// Passes a delegate that stores the reported success, polls Until it has been called and
		/// returns that value; the assert fails if the callback never comes.
		/// </summary>
		private static bool Result(Action<SocialProviderDelegate> call)
		{
			bool? result = null;
			call(success => result = success);
			Assert.True(Until(() => result.HasValue));
			return result.Value;
		}

		/// <summary>
		/// As Result, but the share call must also return true to show it started; a false return
		/// fails before any wait.
		/// </summary>
		private static bool Post(Func<OnSharePostedHandler, bool> post)
		{
			bool? result = null;
			Assert.True(post(success => result = success));
			Assert.True(Until(() => result.HasValue));
			return result.Value;
		}

		/// <summary>
		/// Sets the private fields by reflection; progress is a 0 to 1 fraction, so 0.5f locally
		/// matches 50 percent on Game Center in the test below.
		/// </summary>
		private static Achievement NewAchievement(string id, string gameCenterId, string gameCircleId, float progress)
		{
			return new Achievement { name = id }.SetField("m_achievementId", id).SetField("m_gameCenterId", gameCenterId)
				.SetField("m_gameCircleId", gameCircleId).SetField("m_progress", progress);
		}

		/// <summary>
		/// m_reportScore true marks the score as waiting to be sent; the tests wait for ReportScore
		/// to turn false.
		/// </summary>
		private static Leaderboard NewLeaderboard(string id, string gameCenterId, string gameCircleId, long score)
		{
			return new Leaderboard { name = id }.SetField("m_leaderboardId", id).SetField("m_gameCenterId", gameCenterId)
				.SetField("m_gameCircleId", gameCircleId).SetField("m_score", score).SetField("m_reportScore", true);
		}

		/// <summary>
		/// Covers four boots: a first log-in, an automatic log-in after the plugin session ends,
		/// giving up while the service is offline, and staying logged out after an explicit Logout.
		/// </summary>
		[Fact]
		public void AManagerLogsInAgainAfterARestartGivesUpOnASilentServiceAndStaysOutAfterALogOut()
		{
			ServePictures("graph.facebook.com");
			var facebook = BootFacebook();
			Assert.False(facebook.IsLoggedIn);
			Assert.True(Result(facebook.Login));

			// The device's session has expired by the next start: the manager logs in again by itself.
			PlayerLoop.Reset();
			// The plugin's session is dropped before the restart, yet the manager is expected to
			// come back logged in by itself with the same user id.
			FacebookAndroid.logout();
			facebook = BootFacebook();
			Assert.True(facebook.IsLoggedIn);
			Assert.True(facebook.IsAuthenticationComplete);
			Assert.Equal("100000000000000", facebook.UserId);

			PlayerLoop.Reset();
			FacebookAndroid.logout();
			// With the service silent, the boot must wait at least the settings' log-in time, 10
			// seconds of loop time, then log a timeout error and stay logged out.
			SignInServices.Offline = true;
			facebook = BootFacebook();
			Assert.False(facebook.IsLoggedIn);
			Assert.True(Time.time >= 10f, "stopped waiting before the settings' log-in time");
			Assert.Contains("RSFacebookManager: Timed out waiting for login", Errors);

			SignInServices.Offline = false;
			PlayerLoop.Reset();
			facebook = BootFacebook();
			Assert.True(facebook.IsLoggedIn);
			// An explicit Logout must survive the restart that follows, unlike the dropped session
			// above.
			facebook.Logout();
			PlayerLoop.Reset();
			facebook = BootFacebook();
			Assert.False(facebook.IsLoggedIn);
			Assert.False(facebook.IsAuthenticationComplete);
		}

		/// <summary>
		/// Logs in, checks the name, friends and the player's picture fetched through the local
		/// server, then shares once with success and once with a refused dialog.
		/// </summary>
		[Fact]
		public void FacebookLogsInWithTheProfileFriendsAndPictureAndSharesAPost()
		{
			ServePictures("graph.facebook.com");
			Dictionary<string, UserInfo> profiles = null;
			UserInfo pictured = null;
			var facebook = BootFacebook(manager =>
			{
				manager.OnProfilesUpdated += infos => profiles = infos;
				// Only picture-only updates are kept; any other update leaves pictured unchanged.
				manager.OnUserInfoUpdated += (info, picOnly) => pictured = picOnly ? info : pictured;
			});

			Assert.True(Result(facebook.Login));
			Assert.Equal("Test", facebook.Username);
			// The profiles include the player ("Test") as well as the friends.
			Assert.Equal(new[] { "Alex", "Sam", "Test" }, profiles.Values.Select(info => info.Name).OrderBy(name => name));
			Assert.True(Until(() => pictured != null));
			Assert.True(pictured.IsPlayer);
			Assert.Contains("/100000000000000/picture?g&width=128&height=128", PicturesAsked);

			// The second argument appears in the log as the picture, while the logged link is the
			// game's own, not either argument.
			Assert.True(Post(done => facebook.PostShare("Can you crack this case?", "https://share.example/q.png", null, done)));
			Assert.Contains(Logged, line => line.StartsWith("Facebook: shared") && line.Contains("\"description\":\"Can you crack this case?\"")
				&& line.Contains("\"link\":\"https://crimelab.example/p\"") && line.Contains("\"picture\":\"https://share.example/q.png\""));

			// With Refuse set the share call still returns true, but its callback reports failure
			// and nothing is logged as shared.
			SignInServices.Refuse = true;
			Assert.False(Post(done => facebook.PostShare("Not this one", null, null, done)));
			Assert.DoesNotContain(Logged, line => line.StartsWith("Facebook: shared") && line.Contains("Not this one"));
		}

		[Fact]
		public void FacebookAppRequestsAreSentReceivedAndAcceptedAndThoseNobodyHearsAreAcceptedNextFrame()
		{
			// The editor platform selects EditorFacebookSDKProvider, whose log lines the deletion
			// checks below count.
			Application.platform = RuntimePlatform.WindowsEditor;
			var facebook = BootFacebook();
			Assert.True(Result(facebook.Login));
			bool? sent = null;
			// sent is checked right after the call with no wait, so the editor provider's callback
			// must come back before SendRequest returns.
			Assert.True(facebook.SendRequest(new[] { "100000000000001" }, "Come and play", RequestFilters.AppUsers, null, 1,
				"{\"RT\":1,\"C\":\"ENG\"}", "Crime Lab", (success, requestId, to) => sent = success));
			Assert.True(sent);

			List<FacebookRequest> received = null;
			RSFacebookManager.OnFacebookRequestsReceivedHandler listener = requests => received = requests;
			facebook.OnRequestsReceived += listener;
			facebook.CheckForRequests();
			Assert.Equal(5, received.Count);
			Assert.Equal("Sam", received[0].From.Name);
			Assert.Equal("{\"RT\":1,\"C\":\"ENG\"}", received[0].Data);
			// Each deleted id in the log joins a request id and the recipient's id with an
			// underscore.
			facebook.AcceptRequests(received.GetRange(0, 2));
			Assert.Equal(new[] { "200000000000001_100000000000004", "200000000000002_100000000000004" },
				Logged.Where(line => line.StartsWith("EditorFacebookSDKProvider: Deleted the app request ")).Select(line => line.Split(' ').Last()));

			// With no listener the requests go unheard and are accepted after one frame: the 2
			// earlier deletions plus these 5 give 7.
			facebook.OnRequestsReceived -= listener;
			facebook.CheckForRequests();
			PlayerLoop.Step();
			Assert.Equal(7, Logged.Count(line => line.StartsWith("EditorFacebookSDKProvider: Deleted the app request ")));
		}

		[Fact]
		public void TwitterLogsInWithTheProfilePictureAndMutualFollowersAndPostsStatusesAndDirectMessages()
		{
			ServePictures("pbs.twimg.com");
			Dictionary<string, UserInfo> profiles = null;
			var twitter = Boot<RSTwitterManager>(manager =>
			{
				// No m_platforms is set on the Twitter provider here.
				manager.gameObject.AddComponent<P31TwitterProvider>();
				manager.OnProfilesUpdated += infos => profiles = infos;
			});

			Assert.True(Result(twitter.Login));
			Assert.Equal("Test Player", twitter.Username);
			Assert.True(Until(() => profiles != null));
			// Only three ids come back as profiles; the test name calls them mutual followers.
			Assert.Equal(new[] { "2000000001", "2000000003", "2000000004" }, profiles.Keys.OrderBy(id => id));
			Assert.NotNull(profiles["2000000001"].ProfilePic);
			Assert.Contains("/profile_images/2000000001/normal.png", PicturesAsked);

			Assert.True(Post(done => twitter.PostShare("Can you crack this case?", "https://share.example/q", null, done)));
			Assert.Contains("Twitter: status posted: Can you crack this case? https://share.example/q", Logged);
			// A 4-byte file, so the log line can report "an image of 4 bytes".
			string image = Path.Combine(Application.persistentDataPath, "share.png");
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllBytes(image, new byte[] { 1, 2, 3, 4 });
			Assert.True(Post(done => twitter.PostShare("With a picture", null, image, done)));
			Assert.Contains("Twitter: status posted: With a picture (with an image of 4 bytes)", Logged);
			// The overload taking recipient ids sends one direct message to each id.
			Assert.True(Post(done => twitter.PostShare(new[] { "2000000003", "2000000004" }, "Your turn", null, null, done)));
			Assert.Contains("Twitter: direct message to 2000000003: Your turn", Logged);
			Assert.Contains("Twitter: direct message to 2000000004: Your turn", Logged);

			// The player cancels the tweet's edit box.
			SignInServices.Refuse = true;
			// The comment above names the case: Refuse stands for the player cancelling, so the
			// callback reports failure and no status is logged.
			Assert.False(Post(done => twitter.PostShare("Not this one", null, null, done)));
			Assert.DoesNotContain(Logged, line => line.StartsWith("Twitter: status posted: Not this one"));
		}

		[Fact]
		public void GameCenterLogsInWithFriendsLoadsProgressReportsAchievementsAndScoresAndShowsItsScreens()
		{
			// The platform already holds "solved" at 50 percent and "found" at 0 before the
			// manager boots, so sync has to move progress both ways.
			Application.platform = RuntimePlatform.IPhonePlayer;
			var platform = new GameCenterPlatform { ConfiguredAchievements = new[] { "com.crimelab.solved", "com.crimelab.found" } };
			Social.Active = platform;
			platform.ReportProgress("com.crimelab.solved", 50.0, null);
			platform.ReportProgress("com.crimelab.found", 0.0, null);
			// Local "found" is complete (1f) and local "solved" is at 0; after log-in the local
			// "solved" reaches 0.5 and the platform's "found" reaches 100, so each side ends with
			// the higher value.
			var solved = NewAchievement("solved", "grp.com.crimelab.solved", null, 0f);
			var found = NewAchievement("found", "grp.com.crimelab.found", null, 1f);
			var score = NewLeaderboard("score", "grp.com.crimelab.score", null, 1200L);
			GameCenterAchievementsProvider achievements = null;
			Dictionary<string, UserInfo> profiles = null;
			var gameCenter = Boot<GameCenterManager>(manager =>
			{
				manager.gameObject.AddComponent<UnityGameCenterProvider>().SetField("m_platforms", new[] { RuntimePlatform.IPhonePlayer });
				manager.OnProfilesUpdated += infos => profiles = infos;
				achievements = Add<GameCenterAchievementsProvider>("Achievements").SetField("m_achievements", new[] { solved, found })
					.SetField("m_leaderboards", new[] { score });
			});

			Assert.True(Result(gameCenter.Login));
			Assert.Equal("TestPlayer", gameCenter.Username);
			Assert.True(Until(() => profiles != null));
			Assert.Equal(new[] { "1000", "1001", "1002" }, profiles.Keys.OrderBy(id => id));
			Assert.NotNull(profiles["1000"].ProfilePic);

			// The score counts as reported once ReportScore turns false.
			Assert.True(Until(() => solved.Progress == 0.5f && found.IsReported && !score.ReportScore));
			IAchievement[] remote = null;
			IScore[] scores = null, groupScores = null;
			platform.LoadAchievements(loaded => remote = loaded);
			platform.LoadScores("com.crimelab.score", loaded => scores = loaded);
			// One score must be stored under the plain id and one under the "grp." id.
			platform.LoadScores("grp.com.crimelab.score", loaded => groupScores = loaded);
			Assert.True(Until(() => groupScores != null));
			Assert.Equal(100.0, remote.Single(achievement => achievement.id == "com.crimelab.found").percentCompleted);
			Assert.Equal(50.0, remote.Single(achievement => achievement.id == "com.crimelab.solved").percentCompleted);
			Assert.Single(scores);
			Assert.Single(groupScores);

			// Both screens go through the platform, which logs that it showed them.
			achievements.ShowAchievements();
			achievements.ShowLeaderboards("score");
			Assert.Contains("GameCenterPlatform: the achievements screen is shown", Logged);
			Assert.Contains("GameCenterPlatform: the leaderboards screen is shown", Logged);
		}

		[Fact]
		public void GameCircleLogsInByItselfWithAliasAvatarAndFriendsAndReportsAndLoadsProgress()
		{
			ServePictures("images-na.ssl-images-amazon.com");
			// The platform holds 75 percent for the achievement while the local value is 0.25, so
			// sync should raise the local progress to 0.75 and mark it reported.
			GameCircleSocial.Instance.ConfiguredAchievements = new[] { "crimelab_solved" };
			GameCircleSocial.Instance.ReportProgress("crimelab_solved", 75.0, null);
			var solved = NewAchievement("solved", null, "crimelab_solved", 0.25f);
			var score = NewLeaderboard("score", null, "crimelab_score", 900L);
			GameCircleAchievementsProvider achievements = null;
			var gameCircle = Boot<AmazonGameCircleManager>(manager =>
			{
				manager.gameObject.AddComponent<AmazonGameCircleProvider>();
				achievements = Add<GameCircleAchievementsProvider>("Achievements").SetField("m_achievements", new[] { solved })
					.SetField("m_leaderboards", new[] { score });
			});

			// There is no Login call: the manager logs in during boot, so IsLoggedIn is already
			// true when Boot returns.
			Assert.True(gameCircle.IsLoggedIn);
			Assert.Equal("TestPlayer", gameCircle.Username);
			Assert.True(Until(() => PicturesAsked.Contains("/images/G/01/gamecircle/avatars/1000.png")));
			Dictionary<string, UserInfo> profiles = null;
			// The handler is attached after boot, so profiles can only come from the explicit
			// RefreshInfo below.
			gameCircle.OnProfilesUpdated += infos => profiles = infos;
			Assert.True(Result(callback => gameCircle.RefreshInfo(callback)));
			Assert.Equal(new[] { "1000", "1001", "1002" }, profiles.Keys.OrderBy(id => id));

			Assert.True(Until(() => solved.Progress == 0.75f && solved.IsReported && !score.ReportScore));
			achievements.ShowAchievements();
			// A null leaderboard id still opens the leaderboards screen.
			achievements.ShowLeaderboards(null);
			Assert.Contains("GameCircleSocial: the achievements screen is shown", Logged);
			Assert.Contains("GameCircleSocial: the leaderboards screen is shown", Logged);
		}

		[Fact]
		public void GooglePlayLogsInByItselfWithThePlayerFriendsAndPicturesAndSharesToGooglePlus()
		{
			Dictionary<string, UserInfo> profiles = null;
			var pictured = new List<UserInfo>();
			var google = Boot<GooglePlayManager>(manager =>
			{
				manager.gameObject.AddComponent<GoogleNativeProvider>();
				manager.OnProfilesUpdated += infos => profiles = infos;
				// Every user-info update is kept, picture-only or not, so pictured[0] is the first
				// one.
				manager.OnUserInfoUpdated += (info, picOnly) => pictured.Add(info);
			});

			Assert.True(google.IsLoggedIn);
			Assert.Equal("Test Player", google.Username);
			Assert.True(Until(() => profiles != null && pictured.Count > 0));
			Assert.Equal(new[] { "Alex", "Sam", "Test Player" }, profiles.Values.Select(info => info.Name).OrderBy(name => name));
			Assert.True(pictured[0].IsPlayer);
			Assert.NotNull(pictured[0].ProfilePic);
			UserInfo alex = null;
			// Returns true when the fetch starts; the second fetch for the same id must give back
			// the very same texture object.
			Assert.True(google.GetProfilePicFor("110000000000000000002", (info, succeeded) => alex = succeeded ? info : null));
			Assert.True(Until(() => alex != null));
			Assert.NotNull(alex.ProfilePic);
			UserInfo again = null;
			Assert.True(google.GetProfilePicFor("110000000000000000002", (info, succeeded) => again = succeeded ? info : null));
			Assert.True(Until(() => again != null));
			Assert.Same(alex.ProfilePic, again.ProfilePic);

			Assert.True(Post(done => google.PostShare("Can you crack this case?", "https://share.example/q", null, done)));
			// With no recipients, nothing follows "to", hence the double space before "from" and
			// the sender's JSON.
			Assert.Contains("Google+: shared link https://share.example/q: Can you crack this case? to  from [{\"m_GooglePlusID\":\"110000000000000000001\",\"m_DisplayName\":\"Test Player\"}]", Logged);
			// The overload with recipients and an image path logs the path and each recipient's id
			// and name.
			Assert.True(Post(done => google.PostShare(new[] { "110000000000000000002" }, "Your turn", null, "/tmp/shot.png", done)));
			Assert.Contains(Logged, line => line.StartsWith("Google+: shared image /tmp/shot.png: Your turn to [{\"m_GooglePlusID\":\"110000000000000000002\",\"m_DisplayName\":\"Alex\"}]"));

			// Google turns the player down at the next start.
			PlayerLoop.Reset();
			// A refused sign-in at the next start still completes authentication, though the
			// player stays logged out.
			SignInServices.Refuse = true;
			google = Boot<GooglePlayManager>(manager => manager.gameObject.AddComponent<GoogleNativeProvider>());
			Assert.False(google.IsLoggedIn);
			Assert.True(google.IsAuthenticationComplete);
		}

		[Fact]
		public void TheSharePopupPostsTheQuestionAndClosesAndARefusedLogInPostsNothing()
		{
			ServePictures("graph.facebook.com");
			// All three managers share the boot scene, but only the Facebook manager's readiness
			// is waited for.
			Boot<RSFacebookManager>(facebook =>
			{
				facebook.gameObject.AddComponent<P31FacebookProvider>();
				Add<RSTwitterManager>("Twitter").gameObject.AddComponent<P31TwitterProvider>();
				Add<GooglePlayManager>("GooglePlay").gameObject.AddComponent<GoogleNativeProvider>();
			});
			GameObject shareButton = null;
			Load("Level", () =>
			{
				AddCamera();
				// The shared text is expected to hold the question and this key's localised
				// summary, "Question solved!".
				var question = Add<Question>("Question").SetField("m_summaryStringKey", "FrontEnd_ClueMatcher_QuestionSolved");
				question.gameObject.SetActive(false);
				var popup = new GameObject("SharePopup");
				popup.SetActive(false);
				// With i from 0 to 3 the buttons sit at x = -3, -1, 1 and 3 under the inactive
				// popup template.
				var buttons = new[] { "Facebook", "Twitter", "GooglePlus", "Close" }.Select((name, i) =>
				{
					var button = AddTarget(name, -3f + 2f * i, 0f);
					button.transform.parent = popup.transform;
					return button.GetComponent<Collider>();
				}).ToArray();
				popup.AddComponent<SocialSharePopup>().SetField("m_facebookButtons", new[] { buttons[0] }).SetField("m_twitterButtons", new[] { buttons[1] })
					.SetField("m_googlePlusButton", buttons[2]).SetField("m_closeButton", buttons[3]);
				// The share button sits at y = 3, above the popup's row, so its clicks cannot land
				// on a popup button.
				shareButton = AddTarget("Share", 0f, 3f);
				shareButton.AddComponent<SocialMediaShare>().SetField("m_socialMediaButton", shareButton.GetComponent<Collider>())
					.SetField("m_questionClueSlots", Add<QuestionClueSlots>("Slots").SetField("<Question>k__BackingField", question))
					.SetField("m_socialSharePopupPrefab", popup).SetField("m_socialSharePopupRoot", new GameObject("PopupRoot"));
			});

			Click(shareButton);
			PlayerLoop.Step();
			// FindObjectOfType skips inactive objects, so this finds the spawned popup, not the
			// inactive template.
			var shown = UnityEngine.Object.FindObjectOfType<SocialSharePopup>();
			Click(shown.transform.FindChild("Facebook").gameObject);
			// Unity's overloaded == makes a destroyed popup equal null, so the wait ends when the
			// popup closes itself.
			Assert.True(Until(() => shown == null));
			Assert.Contains(Logged, line => line.StartsWith("Facebook: shared") && line.Contains("Can you crack this case? Question solved!"));

			// The player turns Twitter's log-in down.
			SignInServices.Refuse = true;
			// The popup must still close after the refused log-in, log the cancellation and post
			// no status.
			Click(shareButton);
			PlayerLoop.Step();
			shown = UnityEngine.Object.FindObjectOfType<SocialSharePopup>();
			Click(shown.transform.FindChild("Twitter").gameObject);
			Assert.True(Until(() => shown == null));
			Assert.Contains("SocialSharePopup: TwitterShareCoroutine: User cancelled login", Logged);
			Assert.DoesNotContain(Logged, line => line.StartsWith("Twitter: status posted"));
		}
	}
}
