/*
 * Turns an application configuration into a controller builder configuration. It collects the
 * assembly names of every module the configuration lists, loads each assembly once and registers
 * it, and tags the result with the configuration's id.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MvcEx.Controllers;
using MvcEx.Configuration;
using System.Reflection;

namespace MvcEx
{
    public static class MvcExControllerBuilderConfigurationFactory
    {
        public static MvcExControllerBuilderConfiguration CreateBuilderConfigurationFromApplication(IMvcExApplication application, MvcExConfiguration configuration)
        {
            List<string> assembliesToLoad = new List<string>();

            foreach (var configModule in configuration.Modules)
            {
                MvcExModule module = application.GetModuleById(configModule.Name);

                foreach (var assembly in module.Assemblies)
                {
                    // Names are de-duplicated by exact string match and kept in first-seen order:
                    // modules listing {A, B} and {B, C} load A, B, C.
                    if (assembliesToLoad.Contains(assembly.Name))
                    {
                        continue;
                    }

                    assembliesToLoad.Add(assembly.Name);
                }
            }

            MvcExControllerBuilderConfiguration controllerConfig = new MvcExControllerBuilderConfiguration();
            controllerConfig.BuilderIdentifier = configuration.Id;

            foreach (var assemblyName in assembliesToLoad)
            {
                // An assembly that can't be loaded throws here, and no builder configuration is
                // returned.
                Assembly assembly = Assembly.Load(assemblyName, Assembly.GetExecutingAssembly().Evidence);
                controllerConfig.RegisterAssembly(assembly);
            }

            return controllerConfig;
        }
    }
}
