/*
 * Tests for the controller factory. For a controller name, the factory builds a controller type
 * out of the action containers found in the active modules' assemblies. The tests run actions on
 * such a controller through MVC's ReflectedControllerDescriptor. They check which attributes carry
 * over to the built type, which requests and base types the factory refuses, and that the copied
 * methods return what the container's own methods return.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using MvcEx.Controllers;
using MvcEx.StructureMap;
using Xunit;

namespace MvcEx.Tests
{
  public class ControllerTests
  {
    /// <summary>
    /// Builds the controller for the route's "controller" value. It then gives the controller a
    /// context that points back to it, because the context from TestSite holds a plain
    /// MvcExController instead.
    /// </summary>
    private static MvcExController CreateController(IMvcExApplication application, ControllerContext context)
    {
      var controller = (MvcExController)application.ControllerFactory.CreateController(context.RequestContext, (string)context.RouteData.Values["controller"]);
      controller.ControllerContext = new ControllerContext(context.HttpContext, context.RouteData, controller);
      return controller;
    }

    [Fact]
    public void ControllerFactory_BuildsActionsFromTheModulesContainers()
    {
      using (var site = new TestSite())
      {
        var application = site.CreateApplication();
        // Without this container, HomeActions could not be built, since its only constructor needs
        // a Greeter.
        application.ControllerFactory.SetIocContainer(new MvcExStructureMapContainer());
        var controller = CreateController(application, site.ControllerContext("home"));
        var descriptor = new ReflectedControllerDescriptor(controller.GetType());

        // Runs Index with id "Ann": the test Greeter returns "Hello, " + "Ann", and Index puts
        // "Hello, Ann" into ViewData.
        var result = descriptor.FindAction(controller.ControllerContext, "Index").Execute(controller.ControllerContext, new Dictionary<string, object> { { "id", "Ann" } });

        Assert.IsType<ViewResult>(result);
        Assert.Equal("Hello, Ann", controller.ViewData["Greeting"]);
        // Ping belongs to the "shared" container, yet it is found on the "home" controller.
        Assert.NotNull(descriptor.FindAction(controller.ControllerContext, "Ping"));
        // ActionName("json") is copied through its constructor argument.
        Assert.NotNull(descriptor.FindAction(controller.ControllerContext, "json"));
        // Both containers inherit ToString; the controller defines it once.
        Assert.NotNull(descriptor.FindAction(controller.ControllerContext, "ToString"));
        // AcceptVerbs(Post) is copied, so a GET request finds no Save action.
        Assert.NotNull(controller.GetType().GetMethod("Save"));
        // The method exists on the type, but the descriptor finds no action because the request is
        // a GET.
        Assert.Null(descriptor.FindAction(controller.ControllerContext, "Save"));
      }
    }

    [Fact]
    public void ControllerFactory_RefusesFaviconAndForeignBaseTypes()
    {
      using (var site = new TestSite())
      {
        var factory = site.CreateApplication().ControllerFactory;
        var context = site.ControllerContext("home");

        // A request for "favicon.ico" gives no controller.
        Assert.Null(factory.CreateController(context.RequestContext, "favicon.ico"));
        // Controller does not derive from MvcExController, so it is refused as the base type.
        Assert.Throws<InvalidOperationException>(() => factory.SetBaseControllerType(typeof(Controller)));
        factory.SetBaseControllerType(typeof(TestBaseController));
        // After the base type is set, built controllers derive from TestBaseController.
        Assert.IsAssignableFrom<TestBaseController>(factory.CreateController(context.RequestContext, "home"));
      }
    }

    [Fact]
    public void ActionContainer_ResultsAnswerForItsController()
    {
      using (var site = new TestSite())
      {
        // No container is declared for "results", yet the built controller has SharedActions'
        // methods.
        var controller = CreateController(site.CreateApplication(), site.ControllerContext("results"));
        // The built type is only known at run time, so its methods are found and called by
        // reflection.
        Func<string, object[], ActionResult> call = (name, args) => (ActionResult)controller.GetType().GetMethod(name).Invoke(controller, args);

        var view = (ViewResult)call("Show", new object[] { "x" });
        Assert.Equal("show", view.ViewName);
        // The view result uses the controller's own ViewData, so the model set by Show is seen
        // there.
        Assert.Same(controller.ViewData, view.ViewData);
        Assert.Equal("x", view.ViewData.Model);
        var content = (ContentResult)call("Ping", null);
        Assert.Equal("pong", content.Content);
        Assert.Equal("text/plain", content.ContentType);
        var redirect = (RedirectToRouteResult)call("Go", new object[] { "x" });
        Assert.Equal("Show", redirect.RouteValues["action"]);
        Assert.Equal("x", redirect.RouteValues["id"]);
        Assert.Equal("x", ((JsonResult)call("Data", new object[] { "x" })).Data);
        // Inherited methods act on the container, and keep their own return types.
        Assert.Equal(typeof(SharedActions).FullName, controller.GetType().GetMethod("ToString").Invoke(controller, null));
        // GetHashCode still returns an int, not an ActionResult.
        Assert.IsType<int>(controller.GetType().GetMethod("GetHashCode").Invoke(controller, null));
      }
    }
  }
}
