/*
 * Finds Web Forms views inside module folders. Each lookup asks the selector for a fresh
 * configuration, probes the modules last first for root/module/views/folder/file, and returns the
 * first virtual path that exists on disk. Views (.aspx) are searched in the controller's folder
 * only, and partials (.ascx) in the controller's folder and then in "shared".
 */
using System;
using System.Linq;
using System.Web.Mvc;
using System.IO;
using MvcEx.Configuration;

namespace MvcEx.Views
{
  public interface IMvcExViewEngineConfigurationSelector
  {
    MvcExViewEngineConfiguration GetConfiguration();
  }

  public class MvcExViewEngine : IViewEngine
  {
    private IMvcExViewEngineConfigurationSelector mConfigProvider;

    public MvcExViewEngine(IMvcExViewEngineConfigurationSelector configurationProvider)
    {
      this.mConfigProvider = configurationProvider;
    }

    public ViewEngineResult FindPartialView(ControllerContext controllerContext, string partialViewName, bool useCache)
    {
      // The controller name from route data picks the folder searched.
      string controllerName = (string)controllerContext.RouteData.Values["controller"];
      string fileName = partialViewName + ".ascx";
      string file = LocateFile(controllerContext, fileName, controllerName);
      if (String.IsNullOrEmpty(file))
      {
        file = LocateFile(controllerContext, fileName, "shared");
      }
      if (String.IsNullOrEmpty(file))
        return new ViewEngineResult(new[] { fileName });
      return new ViewEngineResult(new WebFormView(controllerContext, file), this);
    }

    public ViewEngineResult FindView(ControllerContext controllerContext, string viewName, string masterName, bool useCache)
    {
      string fileName = viewName + ".aspx";
      string file = LocateFile(controllerContext, fileName, (string)controllerContext.RouteData.Values["controller"]);
      // With no module holding the view, the result is not found and other engines are asked.
      if (String.IsNullOrEmpty(file))
        return new ViewEngineResult(new[] { fileName });
      return new ViewEngineResult(new WebFormView(controllerContext, file, masterName), this);
    }

    private string LocateFile(ControllerContext controllerContext, string fileName, string folder)
    {
      MvcExViewEngineConfiguration config = mConfigProvider.GetConfiguration();
      // Later modules win: with modules Core then Blog, Blog's views/Home/Index.aspx is used if it
      // exists, otherwise Core's.
      foreach (string module in config.Components.Reverse())
      {
        string moduleRoot = Path.Combine(config.Root, module);
        string baseDir = Path.Combine(moduleRoot, "views");
        baseDir = Path.Combine(baseDir, folder);
        string file = Path.Combine(baseDir, fileName);
        // MapPath converts the virtual path only for the existence check; the virtual path is what
        // gets returned.
        if (File.Exists(controllerContext.HttpContext.Server.MapPath(file)))
        {
          return file;
        }
      }
      // Returns null when no module has the file.
      return null;
    }

    /// <summary>
    /// Nothing is released here.
    /// </summary>
    public void ReleaseView(ControllerContext controllerContext, IView view)
    {
    }
  }
}
