/*
 * An MVC Controller that can carry an IoC container and that exposes Controller's protected
 * helpers as public Call* methods. An MvcExActionContainer bound through RegisterContainer uses
 * them to build results and run the request pipeline here. Each Call* method uses base., which
 * always reaches Controller's own implementation: if a subclass overrides OnException,
 * CallOnException still runs Controller's version. The factory in this document creates
 * controllers through the one-argument constructor and passes its IoC container, which may be
 * null.
 */
using System;
using System.Text;
using System.Web.Mvc;
using System.Web;

namespace MvcEx.Controllers
{
    public class MvcExController : Controller
    {
        /// <summary>
        /// Null when the parameterless constructor was used or when the factory had no container
        /// set; ResolveType checks it before every lookup.
        /// </summary>
        IIocContainer mIocContainer;

        /// <summary>
        /// Used by MvcExActionContainer to make its placeholder parent; such a controller resolves
        /// no types.
        /// </summary>
        public MvcExController()
        {
            mIocContainer = null;
        }

        /// <summary>
        /// Activator.CreateInstance in MvcExControllerFactory looks for a one-argument constructor.
        /// Constructors aren't inherited, so each derived controller needs its own constructor of
        /// this shape.
        /// </summary>
        public MvcExController(IIocContainer container) : base()
        {
            mIocContainer = container;
        }

        //Proxy Declarations
        #region MvcController Proxy Methods

        public void RegisterContainer(MvcExActionContainer container)
        {
            // Binds the container to this controller. The container then forwards all its members
            // here until another controller registers it.
            container.Initialize(this);
        }

        /// <summary>
        /// Returns null rather than throwing when no container is set, so callers must check the
        /// result.
        /// </summary>
        protected object ResolveType(Type t)
        {
            if (mIocContainer != null)
            {
                return mIocContainer.GetInstance(t);
            }

            return null;
        }
        #endregion


        #region MvcExController calls

        /// <summary>
        /// Controller.UpdateModel is protected, and this public wrapper lets
        /// MvcExActionContainer.UpdateModel reach it. Binding failures surface just as they would
        /// from Controller.
        /// </summary>
        public void CallUpdateModel<T>(T model) where T : class
        {
            base.UpdateModel<T>(model);
        }

        public void CallUpdateModel<T>(T model, string prefix) where T : class
        {
            base.UpdateModel<T>(model, prefix);
        }

        #endregion

        #region Controller Calls

        #region View methods
        /// <summary>
        /// The View wrappers build their results on this controller. The ViewData and TempData they
        /// carry are this controller's, even when a container asked for the result.
        /// </summary>
        public ViewResult CallView()
        {
            return base.View();
        }

        public ViewResult CallView(object model)
        {
            return base.View(model);
        }

        public ViewResult CallView(string viewName)
        {
            return base.View(viewName);
        }

        public ViewResult CallView(string viewName, string masterName)
        {
            return base.View(viewName, masterName);
        }

        public ViewResult CallView(string viewName, object model)
        {
            return base.View(viewName, model);
        }

        public ViewResult CallView(string viewName, string masterName, object model)
        {
            return base.View(viewName, masterName, model);
        }

        public ViewResult CallView(IView view)
        {
            return base.View(view);
        }

        public ViewResult CallView(IView view, object model)
        {
            return base.View(view, model);
        }
        #endregion

        public ContentResult CallContent(string content)
        {
            return base.Content(content);
        }

        public ContentResult CallContent(string content, string contentType)
        {
            return base.Content(content, contentType);
        }

        public ContentResult CallContent(string content, string contentType, Encoding contentEncoding)
        {
            return base.Content(content, contentType, contentEncoding);
        }

        /// <summary>
        /// Runs the full action pipeline through Controller.ExecuteCore, not any ExecuteCore
        /// override declared in a subclass.
        /// </summary>
        public void CallExecuteCore()
        {
            base.ExecuteCore();
        }

        public FileContentResult CallFile(byte[] fileContents, string contentType)
        {
            return base.File(fileContents, contentType);
        }

        public FileContentResult CallFile(byte[] fileContents, string contentType, string fileDownloadName)
        {
            return base.File(fileContents, contentType, fileDownloadName);
        }

        /// <summary>
        /// The stream is read when the returned FileStreamResult executes, so it must stay open
        /// until then.
        /// </summary>
        public FileStreamResult CallFile(System.IO.Stream fileStream, string contentType)
        {
            return base.File(fileStream, contentType);
        }

        public FileStreamResult CallFile(System.IO.Stream fileStream, string contentType, string fileDownloadName)
        {
            return base.File(fileStream, contentType, fileDownloadName);
        }

        public FilePathResult CallFile(string fileName, string contentType)
        {
            return base.File(fileName, contentType);
        }

        public FilePathResult CallFile(string fileName, string contentType, string fileDownloadName)
        {
            return base.File(fileName, contentType, fileDownloadName);
        }

        /// <summary>
        /// Controller.HandleUnknownAction raises an HTTP 404 error naming actionName.
        /// </summary>
        public void CallHandleUnknownAction(string actionName)
        {
            base.HandleUnknownAction(actionName);
        }

        public JavaScriptResult CallJavaScript(string script)
        {
            return base.JavaScript(script);
        }

        public JsonResult CallJson(object data)
        {
            return base.Json(data);
        }

        public JsonResult CallJson(object data, string contentType)
        {
            return base.Json(data, contentType);
        }

        public JsonResult CallJson(object data, string contentType, Encoding contentEncoding)
        {
            return base.Json(data, contentType, contentEncoding);
        }

        /// <summary>
        /// Controller.Initialize sets ControllerContext from requestContext. Call it before
        /// ExecuteCore or before any request-bound property is read.
        /// </summary>
        public void CallInitialize(System.Web.Routing.RequestContext requestContext)
        {
            base.Initialize(requestContext);
        }

        public void CallOnActionExecuting(ActionExecutingContext filterContext)
        {
            base.OnActionExecuting(filterContext);
        }

        

        public void CallOnActionExecuted(ActionExecutedContext filterContext)
        {
            base.OnActionExecuted(filterContext);
        }

        public void CallOnAuthorization(AuthorizationContext filterContext)
        {
            base.OnAuthorization(filterContext);
        }

        

        public void CallOnException(ExceptionContext filterContext)
        {
            base.OnException(filterContext);
        }

        

        public void CallOnResultExecuted(ResultExecutedContext filterContext)
        {
            base.OnResultExecuted(filterContext);
        }

        

        public void CallOnResultExecuting(ResultExecutingContext filterContext)
        {
            base.OnResultExecuting(filterContext);
        }

        #region Partial View methods
        public PartialViewResult CallPartialView()
        {
            return base.PartialView();
        }

        /// <summary>
        /// Passing a string here selects CallPartialView(string viewName) unless the string is cast
        /// to object.
        /// </summary>
        public PartialViewResult CallPartialView(object model)
        {
            return base.PartialView(model);
        }

        public PartialViewResult CallPartialView(string viewName)
        {
            return base.PartialView(viewName);
        }

        public PartialViewResult CallPartialView(string viewName, object model)
        {
            return base.PartialView(viewName, model);
        }
        #endregion

        #region Redirect methods
        /// <summary>
        /// Each redirect result only describes the redirect; the response changes when MVC executes
        /// the result.
        /// </summary>
        public RedirectResult CallRedirect(string url)
        {
            return base.Redirect(url);
        }

        public RedirectToRouteResult CallRedirectToAction(string actionName)
        {
            return base.RedirectToAction(actionName);
        }

        public RedirectToRouteResult CallRedirectToAction(string actionName, object routeValues)
        {
            return base.RedirectToAction(actionName, routeValues);
        }

        public RedirectToRouteResult CallRedirectToAction(string actionName, System.Web.Routing.RouteValueDictionary routeValues)
        {
            return base.RedirectToAction(actionName, routeValues);
        }

        public RedirectToRouteResult CallRedirectToAction(string actionName, string controllerName)
        {
            return base.RedirectToAction(actionName, controllerName);
        }

        public RedirectToRouteResult CallRedirectToAction(string actionName, string controllerName, object routeValues)
        {
            return base.RedirectToAction(actionName, controllerName, routeValues);
        }

        public RedirectToRouteResult CallRedirectToAction(string actionName, string controllerName, System.Web.Routing.RouteValueDictionary routeValues)
        {
            return base.RedirectToAction(actionName, controllerName, routeValues);
        }

        public RedirectToRouteResult CallRedirectToRoute(object routeValues)
        {
            return base.RedirectToRoute(routeValues);
        }

        public RedirectToRouteResult CallRedirectToRoute(System.Web.Routing.RouteValueDictionary routeValues)
        {
            return base.RedirectToRoute(routeValues);
        }

        public RedirectToRouteResult CallRedirectToRoute(string routeName)
        {
            return base.RedirectToRoute(routeName);
        }

        public RedirectToRouteResult CallRedirectToRoute(string routeName, object routeValues)
        {
            return base.RedirectToRoute(routeName, routeValues);
        }

        public RedirectToRouteResult CallRedirectToRoute(string routeName, System.Web.Routing.RouteValueDictionary routeValues)
        {
            return base.RedirectToRoute(routeName, routeValues);
        }
        #endregion

        #endregion
    }
}
