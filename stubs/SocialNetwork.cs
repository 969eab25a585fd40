// Stand-in for the social network's server: answers the friends request with the JSON held in
// the file that the environment variable FRIENDS_FILE names.
using System;
using System.IO;
using System.Threading.Tasks;

namespace SocialNetwork
{
    /// <summary>
    /// The social network's server
    /// </summary>
    public static class Server
    {
        /// <summary>
        /// The user's friends with their names and birthdays, as the server's JSON
        /// </summary>
        public static Task<string> GetFriendsAsync()
        {
            return File.ReadAllTextAsync(Environment.GetEnvironmentVariable("FRIENDS_FILE"));
        }
    }
}
