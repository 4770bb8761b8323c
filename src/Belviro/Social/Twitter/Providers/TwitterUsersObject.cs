/*
 * A serializable page of user records, with 32-bit integer cursors for the next and previous
 * pages.
 */
using System;
using System.Collections.Generic;

namespace Belviro.Social.Twitter.Providers
{
    [Serializable]
    public class TwitterUsersObject
    {
        public List<TwitterUserObject> users;
        public Int32 next_cursor;
        public Int32 previous_cursor;
    }
}
