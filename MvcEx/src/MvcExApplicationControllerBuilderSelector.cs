/*
 * Supplies the controller builder for the application's active configuration, building one per
 * configuration id on first use and reusing it after that. The cache lasts until the application
 * raises ConfigurationChanged. The handler then empties it, so the next request builds fresh
 * builders from the new configuration.
 */
using System;
using System.Collections.Generic;
using MvcEx.Controllers;
using MvcEx.Configuration;

namespace MvcEx
{
    public class MvcExApplicationControllerBuilderSelector : IMvcExControllerBuilderSelector
    {
        IMvcExApplication mApplication;
        Dictionary<string, IMvcExControllerBuilder> mBuilderCache = new Dictionary<string, IMvcExControllerBuilder>();

        public MvcExApplicationControllerBuilderSelector(IMvcExApplication application)
        {
            mApplication = application;
            mApplication.ConfigurationChanged += new EventHandler(mApplication_ConfigurationChanged);
        }

        public IMvcExControllerBuilder GetActiveBuilder()
        {
            MvcExConfiguration configuration = mApplication.GetActiveConfiguration();
            IMvcExControllerBuilder builder = null;
            // With no active configuration there is no builder.
            if (configuration == null)
                return null;
            // Builders are cached by configuration id, under a lock on the cache, which concurrent
            // requests and reloads share.
            lock (mBuilderCache)
            {
                // The build happens inside the lock, so two requests that miss at once still
                // produce only one builder for an id. Configurations that share an Id share that
                // builder.
                if (!mBuilderCache.TryGetValue(configuration.Id, out builder))
                {
                    MvcExControllerBuilderConfiguration builderConfig = MvcExControllerBuilderConfigurationFactory.CreateBuilderConfigurationFromApplication(mApplication, configuration);
                    builder = new MvcExControllerBuilder(builderConfig);
                    mBuilderCache[configuration.Id] = builder;
                }
            }

            return builder;
        }

        private void mApplication_ConfigurationChanged(object sender, EventArgs e)
        {
            lock (mBuilderCache)
                mBuilderCache.Clear();
        }
    }
}
