/*
 * A serializable container for a list of user ids, held both as plain entries and as strings, plus
 * string cursors for paging.
 */
using System;
using System.Collections.Generic;

namespace Belviro.Social.Twitter.Providers
{
    [Serializable]
    public class TwitterUserIdListObject
    {
        public List<string> ids;
        public List<string> ids_str;
        public string next_cursor_str;
        public string previous_cursor_str;
    }
}
