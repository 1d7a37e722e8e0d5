/*
 * Ties ASP.NET MVC to an XML-driven configuration. Create loads the application configuration,
 * builds a controller factory and a view engine whose selectors call back into the application,
 * and registers both with MVC. The active configuration is asked of a replaceable selector on
 * every lookup, so the theme and the modules searched for views follow it without rebuilding.
 * Reload resets the loaded configuration and raises ConfigurationChanged.
 */
using System;
using System.Linq;
using MvcEx.Configuration;
using MvcEx.Controllers;
using MvcEx.Views;
using System.Web.Mvc;
using MvcEx.Theming;

namespace MvcEx
{
  public interface IMvcExApplication
  {
    event EventHandler ConfigurationChanged;
    MvcExControllerFactory ControllerFactory { get; }
    MvcExViewEngine ViewEngine { get; }

    MvcExConfiguration GetActiveConfiguration();
    MvcExModule GetModuleById(string id);

    void Reload();

    void SetConfigurationSelector(IMvcExApplicationConfigurationSelector configSelector);
  }

  public interface IMvcExApplicationConfigurationSelector
  {
    string GetActiveConfigurationId();
  }

  /// <summary>
  /// Always reports the id stored in DefaultConfiguration.
  /// </summary>
  public class MvcExDefaultApplicationConfigurationSelector : IMvcExApplicationConfigurationSelector
  {
    public string DefaultConfiguration { get; set; }

    public string GetActiveConfigurationId()
    {
      return DefaultConfiguration;
    }
  }
  
  public class MvcExApplicationViewEngineConfigurationSelector : IMvcExViewEngineConfigurationSelector
  {
    private IMvcExApplication mApplication;

    public MvcExApplicationViewEngineConfigurationSelector(IMvcExApplication application)
    {
      this.mApplication = application;
    }

    /// <summary>
    /// Builds a new configuration on each call, registering the active configuration's module names
    /// in file order; the view engine searches them last first.
    /// </summary>
    public MvcExViewEngineConfiguration GetConfiguration()
    {
      MvcExViewEngineConfiguration conf = new MvcExViewEngineConfiguration(String.Format("~/{0}/", MvcExConstants.MODULE_DIRECTORY));
      foreach (var module in mApplication.GetActiveConfiguration().Modules)
      {
        conf.RegisterComponent(module.Name);
      }
      return conf;
    }
  }

  public sealed class MvcExApplication : IMvcExApplication
  {
    private MvcExApplicationConfiguration mConfiguration;
    private MvcExControllerFactory mControllerFactory;
    private MvcExViewEngine mViewEngine;
    private IMvcExApplicationConfigurationSelector mConfigSelector;

    public event EventHandler ConfigurationChanged;

    public MvcExControllerFactory ControllerFactory
    {
      get { return mControllerFactory; }
    }

    public MvcExViewEngine ViewEngine
    {
      get { return mViewEngine; }
    }

    /// <summary>
    /// Private, so instances come only from Create.
    /// </summary>
    private MvcExApplication()
    {
    }
    
    /// <summary>
    /// The configuration is loaded before anything reads it. The theme and view selectors only keep
    /// a reference and read the active configuration when asked, so they work once the selector is
    /// set below.
    /// </summary>
    public static IMvcExApplication Create(string baseDir)
    {
      MvcExApplication ret = new MvcExApplication();

      ret.mConfiguration = MvcExApplicationConfiguration.Load(baseDir);
      MvcExThemeSystem.ThemeSelector = new MvcExApplicationThemeSelector(ret);
      ret.mControllerFactory = new MvcExControllerFactory(new MvcExApplicationControllerBuilderSelector(ret));
      ret.mViewEngine = new MvcExViewEngine(new MvcExApplicationViewEngineConfigurationSelector(ret));

      // The first configuration in the file is active by default; with none, the id stays
      // String.Empty.
      string activeConfigurationId = String.Empty;

      if (ret.mConfiguration.Configurations.Length > 0)
        activeConfigurationId = ret.mConfiguration.Configurations[0].Id;

      ret.SetConfigurationSelector(new MvcExDefaultApplicationConfigurationSelector() { DefaultConfiguration = activeConfigurationId });

      ControllerBuilder.Current.SetControllerFactory(ret.mControllerFactory);
      // Clearing first leaves this engine as the only one registered at this point.
      ViewEngines.Engines.Clear();
      ViewEngines.Engines.Add(ret.mViewEngine);

      return ret;
    }

    public MvcExConfiguration GetActiveConfiguration()
    {
      string configId = mConfigSelector.GetActiveConfigurationId();
      // SingleOrDefault returns null when no configuration has the id and throws when more than
      // one has it.
      return this.mConfiguration.Configurations.Where(x => x.Id == configId).SingleOrDefault();
    }

    public MvcExModule GetModuleById(string id)
    {
      return mConfiguration.GetModuleById(id);
    }

    /// <summary>
    /// Handlers run after ResetConfiguration returns. Copying the delegate to a local keeps a
    /// handler removed between the check and the call from causing a null invocation.
    /// </summary>
    public void Reload()
    {
      this.mConfiguration.ResetConfiguration();
      var h = ConfigurationChanged;
      if (h != null)
        h(this, EventArgs.Empty);
    }

    /// <summary>
    /// Takes effect at once for GetActiveConfiguration and so for theme and view lookups.
    /// </summary>
    public void SetConfigurationSelector(IMvcExApplicationConfigurationSelector configSelector)
    {
      this.mConfigSelector = configSelector;
    }
  }
}
