using System;
using System.Collections.Generic;
using Windows.ApplicationModel.Resources.Core;

namespace BackgroundTasks
{
    /// <summary>
    /// Static friendly class to get our hands dirty with .resw files
    /// </summary>
    class ReswHelper
    {
        const string LibraryLocation = "Facebook.Modern.Localization/StringLibrary/";

        /// <summary>
        /// similar to Dictionary<T>.TryGetValue retrieves the real store item or returns the
        /// default value (Non throwing)
        /// </summary>
        /// <param name="resourceName">The name given to the required resource</param>
        /// <param name="defaultValue">What to return if not found</param>
        internal static string TryGetValue(string resourceName, string defaultValue)
        {
            string result = defaultValue;

            try
            {

                // The key is the library folder prefix plus the resource name, resolved for the
                // current view's language context.
                var candidate = ResourceManager
                        .Current
                        .MainResourceMap
                        .GetValue(LibraryLocation + resourceName,
                            ResourceContext.GetForCurrentView());

                // A missing candidate keeps the default value.
                if (candidate != null)
                    result = candidate.ValueAsString;

            }
            catch (Exception)
            {

            }

            return result;
        }
    }
}
