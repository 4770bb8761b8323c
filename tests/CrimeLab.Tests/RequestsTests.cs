/*
 * Tests social request messages sent through ServerRequestManager to a GameServer, with each
 * player identified by a device id. Boot starts the game afresh as a given device and waits up to
 * ten seconds for the manager. Call turns a completion callback into a result, and Check runs one
 * check and returns what RequestsReceived delivered. The overridden Until steps the player loop by
 * real elapsed time, because server calls take real time. The device id is static, so Dispose
 * restores the one seen at construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Belviro;
using Belviro.Core;
using Belviro.Localisation;
using Belviro.Network;
using Belviro.Network.Security;
using Belviro.PlayerPrefs;
using Belviro.Social.Requests;
using Services;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class RequestsTests : GameTest, IDisposable
	{
		private readonly string m_device = SystemInfo.deviceUniqueIdentifier;

		public new void Dispose()
		{
			SystemInfo.deviceUniqueIdentifier = m_device;
			base.Dispose();
		}

		[Fact]
		public void CheckingForRequestsRaisesRequestsReceivedWithTheMessagesWaitingForThePlayerOnly()
		{
			using var server = new GameServer();
			var ann = Boot("Ann");
			// Ann's gifts go to Bob and Cy, so her own check returns an empty list, not null.
			Assert.True(Call(done => ann.SendRequests(Messages(server, "Bob", "Cy"), done)));
			Assert.Empty(Check(ann));

			var bob = Boot("Bob");
			// Checking twice gives the same single message, so a check does not remove it.
			for (int check = 0; check < 2; check++)
			{
				Assert.Equal(server.PlayerId("Bob"), Assert.Single(Check(bob)).ToId);
			}
			Assert.Empty(Errors);

			server.Dispose();
			// With the server gone the event isn't raised, so Check returns null and the failure
			// is logged.
			Assert.Null(Check(bob));
			Assert.Contains(Errors, error => error.StartsWith("SocialRequestManager: ServerCallThread: Failed with"));
		}

		[Fact]
		public void SentRequestsReachTheirRecipientStampedWithTheSenderAndAServerId()
		{
			using var server = new GameServer();
			var ann = Boot("Ann");
			var challenge = new ServerSocialRequest { ToId = server.PlayerId("Bob"), SocialRequestType = SocialRequestType.Challenge, Context = "Level1" };
			Assert.True(Call(done => ann.SendRequests(new List<ServerSocialRequest> { challenge }, done)));

			var bob = Boot("Bob");
			var received = Assert.Single(Check(bob));
			Assert.Equal(server.PlayerId("Ann"), received.FromId);
			Assert.NotEqual(Guid.Empty, received.ServerUniqueId);
			Assert.Equal(SocialRequestType.Challenge, received.SocialRequestType);
			Assert.Equal("Level1", received.Context);

			server.Dispose();
			Assert.False(Call(done => bob.SendRequests(Messages(server, "Ann"), done)));
		}

		[Fact]
		public void DeletedRequestsAreGoneAndDeletingFailsWhileTheServerIsDown()
		{
			using var server = new GameServer();
			// Two gifts go to Bob; deleting the first by its server id leaves only the second.
			Assert.True(Call(done => Boot("Ann").SendRequests(Messages(server, "Bob", "Bob"), done)));
			var bob = Boot("Bob");
			var waiting = Check(bob);

			Assert.True(Call(done => bob.DeleteRequests(new List<Guid> { waiting[0].ServerUniqueId }, done)));
			Assert.Equal(waiting[1].ServerUniqueId, Assert.Single(Check(bob)).ServerUniqueId);
			Assert.Empty(Errors);

			server.Dispose();
			Assert.False(Call(done => bob.DeleteRequests(new List<Guid> { waiting[1].ServerUniqueId }, done)));
		}

		/// <summary>
		/// A gift for each of the players, by their devices.
		/// </summary>
		private static List<ServerSocialRequest> Messages(GameServer server, params string[] devices)
		{
			return devices.Select(device => new ServerSocialRequest { ToId = server.PlayerId(device), SocialRequestType = SocialRequestType.Gift }).ToList();
		}

		/// <summary>
		/// The game starts afresh on the device, with the services the messages wait for, until the messages service is ready.
		/// </summary>
		private static ServerRequestManager Boot(string device)
		{
			PlayerLoop.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "CrimeLab.Tests", Guid.NewGuid().ToString("N"));
			SystemInfo.deviceUniqueIdentifier = device;
			ServerRequestManager requests = null;
			Load("Boot", () =>
			{
				Add<ApplicationSettingsBehaviour>("ApplicationSettings");
				Add<SetupNetworking>("Networking");
				Add<DeviceIdManager>("DeviceId");
				Add<PlayerPrefsManager>("PlayerPrefs");
				Add<LocalisationBehaviour>("Localisation");
				requests = Add<ServerRequestManager>("ServerRequests").SetField("m_server", Servers.Kepler);
			});
			Assert.True(PlayerLoop.RunUntil(() => requests.IsReady, 10f));
			return requests;
		}

		/// <summary>
		/// The messages RequestsReceived brings after a check, or null if it is not raised.
		/// </summary>
		private List<ServerSocialRequest> Check(ServerRequestManager requests)
		{
			List<ServerSocialRequest> received = null;
			ServerRequestManager.RequestsReceivedHandler handler = messages => received = messages;
			// The wait watches the log rather than the handler, because a failed check raises no
			// event. Counting from the number before the call ignores lines from earlier checks.
			Func<int> checks = () => Logged.Count(line => line.StartsWith("SocialRequestManager: CheckForRequests:"));
			int before = checks();
			requests.RequestsReceived += handler;
			requests.CheckForRequests();
			Assert.True(Until(() => checks() > before));
			// Removed so that later checks don't write into this call's variable.
			requests.RequestsReceived -= handler;
			return received;
		}

		/// <summary>
		/// Whether the call's completion callback reports success.
		/// </summary>
		private static bool Call(Action<ServerRequestManager.OnActionCompleteHandler> call)
		{
			// Null until the callback runs, so the wait can tell a false result from no result
			// yet.
			bool? succeeded = null;
			call(result => succeeded = result);
			Assert.True(Until(() => succeeded.HasValue));
			return succeeded.Value;
		}

		/// <summary>
		/// Runs frames as the real time passes, as the calls to the server take it, until the condition holds.
		/// </summary>
		private new static bool Until(Func<bool> condition)
		{
			var clock = Stopwatch.StartNew();
			var last = TimeSpan.Zero;
			// Each pass sleeps a millisecond and steps the loop by the real time since the last
			// step; for example, 3 ms gives a 0.003-second step. After 20 seconds it gives up and
			// returns false.
			while (!condition())
			{
				if (clock.Elapsed.TotalSeconds > 20)
				{
					return false;
				}
				Thread.Sleep(1);
				TimeSpan now = clock.Elapsed;
				PlayerLoop.Step((float)(now - last).TotalSeconds);
				last = now;
			}
			return true;
		}
	}
}
