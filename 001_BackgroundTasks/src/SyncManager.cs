using Facebook.Services;
using Facebook.SocialIntegration.Sync;
using System;
using System.Threading.Tasks;

namespace Facebook.SocialIntegration
{
    /// <summary>
    /// Runs the syncs with the social network
    /// </summary>
    public static class SyncManager
    {
        /// <summary>
        /// Runs the birthday sync
        /// </summary>
        /// <param name="available">false when there is nothing to sync with</param>
        /// <param name="throwOnError">if a failure is rethrown; otherwise it is logged</param>
        public static async Task SyncAsync(bool available, bool throwOnError)
        {
            if (!available)
                return;

            try
            {
                await BirthdaySync.SyncAsync();
            }
            catch (Exception exception) when (!throwOnError)
            {
                Log.Error(exception);
            }
        }
    }
}
