/*
 * At application start, builds the MvcEx application over the site's root folder, gives its
 * controller factory a StructureMap container, and maps the default route.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using MvcEx.StructureMap;

namespace MvcEx.Example
{
  public class ExampleApplication : HttpApplication
  {
    protected void Application_Start()
    {
      IMvcExApplication application = MvcExApplication.Create(Server.MapPath("~/"));
      application.ControllerFactory.SetIocContainer(new MvcExStructureMapContainer());
      RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}");
    }
  }
}
