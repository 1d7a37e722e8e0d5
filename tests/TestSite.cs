/*
 * Test helpers that write a throwaway site folder under the temp directory and fake just enough of
 * ASP.NET to use it. TestSite writes the module manifests and configuration files that
 * MvcExApplication.Create reads, and deletes the whole folder on Dispose. TestHttpContext,
 * TestServer and TestRequest provide MapPath onto that folder, an application path and a fixed GET
 * method. A ControllerContext built here carries route data with only a controller name.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using MvcEx.Controllers;
using Xunit;

// MvcExApplication.Create sets process-wide state (controller factory, view engines, theme selector).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MvcEx.Tests
{
  /// <summary>
  /// A site folder that a test writes, with a context whose "~/" maps onto it.
  /// </summary>
  public sealed class TestSite : IDisposable
  {
    public string Root { get; private set; }

    public TestSite()
    {
      // A new GUID per site keeps each test's folder separate.
      Root = Path.Combine(Path.GetTempPath(), "mvcex-" + Guid.NewGuid().ToString("N"));
      foreach (var dir in new[] { "site", "themes", "configurations" })
        Directory.CreateDirectory(Path.Combine(Root, dir));
    }

    public void Write(string path, string text)
    {
      string file = Path.Combine(Root, path);
      Directory.CreateDirectory(Path.GetDirectoryName(file));
      File.WriteAllText(file, text);
    }

    /// <summary>
    /// Writes site/&lt;id&gt;/manifest.xml, naming the module "&lt;id&gt; module" and listing one
    /// Assembly element for each assembly name.
    /// </summary>
    public void Module(string id, params string[] assemblies)
    {
      string items = string.Concat(Array.ConvertAll(assemblies, a => "<Assembly name=\"" + a + "\"/>"));
      Write("site/" + id + "/manifest.xml", "<Module name=\"" + id + " module\"><Assemblies>" + items + "</Assemblies></Module>");
    }

    /// <summary>
    /// Writes configurations/&lt;id&gt;.xml with the theme and one Module element for each module
    /// id.
    /// </summary>
    public void Configuration(string id, string theme, params string[] modules)
    {
      string items = string.Concat(Array.ConvertAll(modules, m => "<Module name=\"" + m + "\"/>"));
      Write("configurations/" + id + ".xml", "<Configuration id=\"" + id + "\" theme=\"" + theme + "\"><Modules>" + items + "</Modules></Configuration>");
    }

    /// <summary>
    /// Creates the application over a module "one" that names this test assembly, in configuration "a".
    /// </summary>
    public IMvcExApplication CreateApplication()
    {
      Module("one", "MvcEx.Tests");
      Configuration("a", "blue", "one");
      return MvcExApplication.Create(Root);
    }

    public ControllerContext ControllerContext(string controller, string applicationPath = "/")
    {
      var routeData = new RouteData();
      routeData.Values["controller"] = controller;
      // The MvcExController is only a placeholder; tests that run actions set the real controller
      // afterwards.
      return new ControllerContext(new TestHttpContext(Root, applicationPath), routeData, new MvcExController());
    }

    public void Dispose()
    {
      // Deletes recursively, so everything a test wrote is removed.
      Directory.Delete(Root, true);
    }
  }

  public class TestHttpContext : HttpContextBase
  {
    private readonly TestServer mServer;
    private readonly TestRequest mRequest;

    public TestHttpContext(string root, string applicationPath)
    {
      mServer = new TestServer(root);
      mRequest = new TestRequest(applicationPath);
    }

    public override HttpServerUtilityBase Server { get { return mServer; } }
    public override HttpRequestBase Request { get { return mRequest; } }
  }

  public class TestServer : HttpServerUtilityBase
  {
    private readonly string mRoot;

    public TestServer(string root)
    {
      mRoot = root;
    }

    /// <summary>
    /// For example, "~/site/one" becomes Root combined with "site/one", while "~/" or "~" becomes
    /// Root followed by "/". Backslashes are made into forward slashes before this.
    /// </summary>
    public override string MapPath(string path)
    {
      string relative = path.TrimStart('~').Replace('\\', '/').Trim('/');
      return relative.Length == 0 ? mRoot + "/" : Path.Combine(mRoot, relative);
    }
  }

  public class TestRequest : HttpRequestBase
  {
    private readonly string mApplicationPath;

    public TestRequest(string applicationPath)
    {
      mApplicationPath = applicationPath;
    }

    public override string ApplicationPath { get { return mApplicationPath; } }
    /// <summary>
    /// Always GET, so actions limited to POST are never found.
    /// </summary>
    public override string HttpMethod { get { return "GET"; } }
  }
}
