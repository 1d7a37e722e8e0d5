/*
 * Tests that load a site folder and build the application from it. Each test writes modules
 * (folders under site with a manifest.xml), theme folders and configuration files through
 * TestSite. It then checks what MvcExApplicationConfiguration.Load reads, how Reload picks up a
 * changed folder, and how switching the configuration selector changes the theme, view paths and
 * controllers together.
 */
using System.Linq;
using System.Web.Mvc;
using MvcEx.Configuration;
using MvcEx.Theming;
using Xunit;

namespace MvcEx.Tests
{
  public class ApplicationTests
  {
    [Fact]
    public void Load_ReadsModulesThemesAndConfigurations()
    {
      using (var site = new TestSite())
      {
        site.Module("shop", "Shop.Web", "Shop.Data");
        site.Write("site/notes/readme.txt", "a folder without manifest.xml");
        site.Write("themes/default/site.css", "");
        site.Write("themes/blue/site.css", "");
        site.Configuration("main", "blue", "shop");

        var configuration = MvcExApplicationConfiguration.Load(site.Root);

        // The id is looked up without regard to case: "SHOP" finds the module written as "shop".
        MvcExModule shop = configuration.GetModuleById("SHOP");
        Assert.Equal("shop", shop.Id);
        // TestSite.Module writes the name as the id plus " module".
        Assert.Equal("shop module", shop.Name);
        Assert.Equal(new[] { "Shop.Web", "Shop.Data" }, shop.Assemblies.Select(a => a.Name));
        Assert.Null(configuration.GetModuleById("notes"));
        // Themes are the folder names under themes; they are sorted because the test does not rely
        // on their order.
        Assert.Equal(new[] { "blue", "default" }, configuration.Themes.OrderBy(t => t));
        MvcExConfiguration main = configuration.Configurations.Single();
        Assert.Equal("main", main.Id);
        Assert.Equal("blue", main.Theme);
        Assert.Equal("shop", main.Modules.Single().Name);
      }
    }

    [Fact]
    public void Reload_ReadsTheFolderAgainAndRebuildsControllers()
    {
      using (var site = new TestSite())
      {
        var application = site.CreateApplication();
        var requestContext = site.ControllerContext("home").RequestContext;
        var before = application.ControllerFactory.CreateController(requestContext, "home").GetType();
        // Two calls before a reload give the same controller type.
        Assert.Equal(before, application.ControllerFactory.CreateController(requestContext, "home").GetType());

        // The module is written after the application was created, so only Reload can see it.
        site.Module("later");
        application.Reload();

        Assert.NotNull(application.GetModuleById("later"));
        // After Reload the factory builds a different type for the same controller name.
        Assert.NotEqual(before, application.ControllerFactory.CreateController(requestContext, "home").GetType());
      }
    }

    [Fact]
    public void Create_FirstConfigurationIsActiveAndTheRestFollowTheSelector()
    {
      using (var site = new TestSite())
      {
        site.Module("one", "MvcEx.Tests");
        site.Module("two");
        site.Write("site/one/views/home/index.aspx", "");
        site.Write("site/two/views/home/index.aspx", "");
        site.Configuration("a", "blue", "one");
        site.Configuration("b", "green", "two");
        var context = site.ControllerContext("home");
        var requestContext = context.RequestContext;

        var application = MvcExApplication.Create(site.Root);

        Assert.Same(application.ControllerFactory, ControllerBuilder.Current.GetControllerFactory());
        Assert.Same(application.ViewEngine, ViewEngines.Engines.Single());
        // Before any selector is set, the first configuration that Load returns is the active one.
        Assert.Equal(MvcExApplicationConfiguration.Load(site.Root).Configurations[0].Id, application.GetActiveConfiguration().Id);

        // Choosing configuration "a" switches the theme, the module whose views are used and the
        // containers that build controllers.
        application.SetConfigurationSelector(new MvcExDefaultApplicationConfigurationSelector() { DefaultConfiguration = "a" });
        Assert.Equal("blue", MvcExThemeSystem.ThemeSelector.GetActiveTheme());
        Assert.Equal("~/site/one/views/home/index.aspx", ((WebFormView)application.ViewEngine.FindView(context, "index", null, false).View).ViewPath);
        Assert.NotNull(application.ControllerFactory.CreateController(requestContext, "home"));

        application.SetConfigurationSelector(new MvcExDefaultApplicationConfigurationSelector() { DefaultConfiguration = "b" });
        Assert.Equal("green", MvcExThemeSystem.ThemeSelector.GetActiveTheme());
        Assert.Equal("~/site/two/views/home/index.aspx", ((WebFormView)application.ViewEngine.FindView(context, "index", null, false).View).ViewPath);
        // Module "two" names no assembly, so no container acts for "home".
        Assert.Null(application.ControllerFactory.CreateController(requestContext, "home"));
      }
    }
  }
}
