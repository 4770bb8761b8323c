using System.Collections.Generic;
using Belviro.Social.Common;

namespace Belviro.Social.Twitter.Providers
{
    /// <summary>
    /// Custom data type of parameters that are passed with the RequestCall function call
    /// </summary>
    public class RequestCallParams
    {
        public string RequestUrl = string.Empty;
        public string MethodType;
        public bool RequestResult;
        public object RequestResultObject;
        public Dictionary<string, string> Parameters;
    }

    /// <summary>
    /// Custom data type of parameters that are passed with the RequestProfilePic function call
    /// </summary>
    public class RequestProfilePicParams
    {
        public string UserId;
        public PictureDownloadedDelegate Callback;
    }

    /// <summary>
    /// Custom data type of parameters that are passed with the RequestPostShare function call
    /// </summary>
    public class RequestPostShareParams
    {
        public string[] To;
        public string Message;
        public string LocalImageDataPath;
        public string PhotoUrl;
        public OnSharePostedHandler Callback;
    }

    /// <summary>
    /// Custom data type of parameters that are passed with the RequestPagedUserIds function call
    /// </summary>
    public class RequestPagedUserIdsParams
    {
        public string RequestUrl;
        public List<string> ListToReturn;
    }

    #region Response Data Tyes
    /// <summary>
    /// Response data for the photo upload API response
    /// </summary>
    public class TwitterPhotoUploadResult
    {
        public string media_id_string;
    }
    #endregion
}
