/*
 * Tests for the view engine, the theme helpers and dynamic partials. Each test writes empty view
 * and theme files into a TestSite and creates the application so that its view engine and theme
 * selector are in place. It then checks which module's file a view name resolves to, which theme's
 * copy a link points at, and what model RenderDynamicPartial passes to a partial.
 * ModelWritingViewEngine replaces real rendering so the model can be read back as text.
 */
using System.IO;
using System.Web.Mvc;
using MvcEx.Controllers;
using MvcEx.Partials;
using MvcEx.Theming;
using Xunit;

namespace MvcEx.Tests
{
  public class ViewTests
  {
    /// <summary>
    /// Finds every partial and renders it as the names in its string[] model, or "none".
    /// </summary>
    private class ModelWritingViewEngine : IViewEngine, IView
    {
      /// <summary>
      /// The engine returns itself as the view for any name, so every lookup succeeds.
      /// </summary>
      public ViewEngineResult FindPartialView(ControllerContext controllerContext, string partialViewName, bool useCache)
      {
        return new ViewEngineResult(this, this);
      }

      public ViewEngineResult FindView(ControllerContext controllerContext, string viewName, string masterName, bool useCache)
      {
        return new ViewEngineResult(this, this);
      }

      public void ReleaseView(ControllerContext controllerContext, IView view)
      {
      }

      public void Render(ViewContext viewContext, TextWriter writer)
      {
        // A null model or any model that is not a string[] renders "none".
        var names = viewContext.ViewData.Model as string[];
        writer.Write(names == null ? "none" : string.Join(",", names));
      }
    }

    /// <summary>
    /// The ViewPage is given the same ViewData as the ViewContext, so the helper and the page see
    /// one dictionary.
    /// </summary>
    private static HtmlHelper CreateHtmlHelper(ControllerContext context, TextWriter writer)
    {
      var viewData = new ViewDataDictionary();
      var viewContext = new ViewContext(context, new ModelWritingViewEngine(), viewData, new TempDataDictionary(), writer);
      return new HtmlHelper(viewContext, new ViewPage() { ViewData = viewData });
    }

    [Fact]
    public void ViewEngine_LastModuleWinsAndPartialsFallBackToShared()
    {
      using (var site = new TestSite())
      {
        site.Module("one");
        site.Module("two");
        // Modules are listed in the order one, two; this order decides which copy wins.
        site.Configuration("a", "blue", "one", "two");
        site.Write("site/one/views/home/index.aspx", "");
        site.Write("site/two/views/home/index.aspx", "");
        site.Write("site/one/views/home/about.aspx", "");
        site.Write("site/one/views/shared/menu.ascx", "");
        site.Write("site/one/views/shared/card.ascx", "");
        site.Write("site/one/views/home/card.ascx", "");
        var engine = MvcExApplication.Create(site.Root).ViewEngine;
        var context = site.ControllerContext("home");

        // Both modules have index.aspx; the later module, "two", wins.
        Assert.Equal("~/site/two/views/home/index.aspx", ((WebFormView)engine.FindView(context, "index", null, false).View).ViewPath);
        // Only module "one" has about.aspx, so the search falls back to it.
        Assert.Equal("~/site/one/views/home/about.aspx", ((WebFormView)engine.FindView(context, "about", null, false).View).ViewPath);
        // menu.ascx exists only under shared, so the partial search falls back there.
        Assert.Equal("~/site/one/views/shared/menu.ascx", ((WebFormView)engine.FindPartialView(context, "menu", false).View).ViewPath);
        // card.ascx exists under both home and shared; the controller's own folder is chosen
        // first.
        Assert.Equal("~/site/one/views/home/card.ascx", ((WebFormView)engine.FindPartialView(context, "card", false).View).ViewPath);
        // A missing view gives a result whose View is null rather than an exception.
        Assert.Null(engine.FindView(context, "missing", null, false).View);
        Assert.Null(engine.FindPartialView(context, "missing", false).View);
      }
    }

    [Fact]
    public void ThemeHelpers_LinkTheActiveThemesCopyOrTheDefault()
    {
      using (var site = new TestSite())
      {
        // A configuration with no modules, used only to make "blue" the active theme.
        site.Configuration("a", "blue");
        foreach (var file in new[] { "default/site.css", "blue/site.css", "default/shop/x.js", "blue/shop/x.js", "default/print.css" })
          site.Write("themes/" + file, "");
        MvcExApplication.Create(site.Root);
        var html = CreateHtmlHelper(site.ControllerContext("home"), new StringWriter());

        // The link asks for the default copy, but blue has its own site.css, so the link points at
        // blue.
        Assert.Contains("href=\"/themes/blue/site.css\"", html.IncludeThemeCss("~/themes/default/site.css"));
        // The same swap works for files in subfolders of the theme.
        Assert.Contains("src=\"/themes/blue/shop/x.js\"", html.IncludeThemeJs("~/themes/default/shop/x.js"));
        // print.css exists only in default, so the link stays on the default copy.
        Assert.Contains("href=\"/themes/default/print.css\"", html.IncludeThemeCss("~/themes/default/print.css"));
      }
    }

    [Fact]
    public void ThemePaths_LeaveOtherFilesAndRootLinksAtTheApplication()
    {
      using (var site = new TestSite())
      {
        site.Write("themes/blue/site.css", "");
        site.Write("content/site.css", "");
        var root = site.ControllerContext("home").HttpContext;
        var app = site.ControllerContext("home", "/app").HttpContext;

        // A file outside the themes folder is returned unchanged.
        Assert.Equal("~/content/site.css", MvcExThemePathResolver.ResolveThemeFileLocation("blue", "themes", root, "~/content/site.css"));
        // Backslashes become forward slashes and the path gains the application root "/".
        Assert.Equal("/themes/blue/site.css", MvcExThemePathResolver.TidyLinkedResourcePath(root, "themes\\blue\\site.css"));
        // Under application path "/app", the link is prefixed with "/app".
        Assert.Equal("/app/themes/blue/site.css", MvcExThemePathResolver.TidyLinkedResourcePath(app, "themes\\blue\\site.css"));
        // A "~/" path is resolved against the application path in the same way.
        Assert.Equal("/app/themes/default/site.css", MvcExThemePathResolver.TidyLinkedResourcePath(app, "~/themes/default/site.css"));
      }
    }

    [Fact]
    public void RenderDynamicPartial_TakesTheModelFromTheControllersMethod()
    {
      using (var site = new TestSite())
      {
        var application = site.CreateApplication();
        // Inserted first so that it answers the partial lookups before the engine that Create
        // installed.
        ViewEngines.Engines.Insert(0, new ModelWritingViewEngine());
        var context = site.ControllerContext("home");
        // The controller has to be the built one, because the partial's model comes from a method
        // on it.
        context.Controller = (MvcExController)application.ControllerFactory.CreateController(context.RequestContext, "home");
        var writer = new StringWriter();
        var html = CreateHtmlHelper(context, writer);

        // Menu on the "home" container returns {"Home","About"}, which the fake view writes as
        // "Home,About".
        html.RenderDynamicPartial("Menu");
        writer.Write("|");
        // No container has a Footer method, so the partial gets no string[] model and writes
        // "none".
        html.RenderDynamicPartial("Footer");

        Assert.Equal("Home,About|none", writer.ToString());
      }
    }
  }
}
