// Stand-in for Amazon's GameCircle plug-in for Unity (AGSClient, AGSPlayerClient, GameCircleSocial): there is no Amazon
// service here. GameCircleSocial is a Unity social platform that signs in as a test player with two friends and keeps
// achievement progress and scores in memory (the engine stand-in's local platform); the local player's profile has an
// avatar address under images-na.ssl-images-amazon.com. Each answer comes a frame later through
// UnityEngine.SignInServices, which a test can make refuse.
#pragma warning disable CS0067 // events the game subscribes to that nothing here raises
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AmazonLogging
{
    public enum AmazonLoggingLevel
    {
        Silent,
        Verbose,
    }
}

public enum GameCirclePopupLocation
{
    BOTTOM_CENTER,
}

public static class AGSClient
{
    public static event Action ServiceReadyEvent;
    public static event Action<string> ServiceNotReadyEvent;

    public static AmazonLogging.AmazonLoggingLevel errorLevel { get; set; }

    public static void Init(bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync)
    {
        SignInServices.Answer(() =>
        {
            if (SignInServices.Refuse)
            {
                ServiceNotReadyEvent?.Invoke("The service is not available");
            }
            else
            {
                ServiceReadyEvent?.Invoke();
            }
        });
    }

    public static void SetPopUpEnabled(bool enabled)
    {
    }

    public static void SetPopUpLocation(GameCirclePopupLocation location)
    {
    }
}

public static class AGSPlayerClient
{
    public static event Action<bool> OnSignedInStateChangedEvent;
    public static event Action<AGSRequestPlayerResponse> RequestLocalPlayerCompleted;
    public static event Action<AGSRequestFriendIdsResponse> RequestFriendIdsCompleted;
    public static event Action<AGSRequestBatchFriendsResponse> RequestBatchFriendsCompleted;

    public static void RequestLocalPlayer()
    {
        SignInServices.Answer(() =>
        {
            ILocalUser user = GameCircleSocial.Instance.localUser;
            var response = new AGSRequestPlayerResponse();
            if (SignInServices.Refuse || !user.authenticated)
            {
                response.error = "The player is not signed in";
            }
            else
            {
                response.player = new AGSPlayer
                {
                    playerId = user.id,
                    alias = user.userName,
                    avatarUrl = "https://images-na.ssl-images-amazon.com/images/G/01/gamecircle/avatars/" + user.id + ".png",
                };
            }
            RequestLocalPlayerCompleted?.Invoke(response);
        });
    }
}

public class AGSRequestPlayerResponse
{
    public string error;
    public AGSPlayer player;

    public bool IsError()
    {
        return !string.IsNullOrEmpty(error);
    }
}

public class AGSRequestFriendIdsResponse
{
}

public class AGSRequestBatchFriendsResponse
{
}

public class AGSPlayer
{
    public string playerId;
    public string alias;
    public string avatarUrl;
}

public class GameCircleSocial : UnityEngine.SocialPlatforms.Local
{
    public static readonly GameCircleSocial Instance = new GameCircleSocial();
}
