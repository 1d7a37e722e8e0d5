/*
 * Lets action code live outside a Controller subclass while still using a controller's request
 * state and result helpers. A container holds one MvcExController as its parent and forwards every
 * member to it. Properties read and write the parent's own values, and the protected helpers call
 * the parent's public Call* wrappers, since Controller's helpers are protected and can't be called
 * from here. MvcExController.RegisterContainer binds a container by calling Initialize. The
 * constructor does this once with a fresh controller, so the parent is never null, and a later
 * RegisterContainer call rebinds it. Containers bound to one controller share all of its state.
 */
using System.Text;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web;

namespace MvcEx.Controllers
{
    public class MvcExActionContainer
    {
        /// <summary>
        /// The single controller every member forwards to; it is replaced each time Initialize
        /// runs.
        /// </summary>
        MvcExController mParent;

        #region MvcController Proxy Methods
        
        /// <summary>
        /// Until another controller registers this container, every forwarded member acts on this
        /// throwaway MvcExController, which has no IoC container and which this code gives no
        /// request context.
        /// </summary>
        public MvcExActionContainer()
        {
            MvcExController dummy = new MvcExController();
            dummy.RegisterContainer(this);
        }

        /// <summary>
        /// Internal, so only code in this assembly, such as MvcExController.RegisterContainer, can
        /// rebind the parent. This is a different method from the protected
        /// Initialize(RequestContext) further down.
        /// </summary>
        internal void Initialize(MvcExController parent)
        {
            mParent = parent;
        }

        #endregion

        #region MvcExController Calls

        /// <summary>
        /// Setting this replaces the invoker on the parent itself, so it changes how the parent
        /// runs actions, not only what this container sees.
        /// </summary>
        public IActionInvoker ActionInvoker 
        { 
            get
            {
                return mParent.ActionInvoker;
            }
            set
            {
                mParent.ActionInvoker = value;
            }
        }

        /// <summary>
        /// Binds from the parent's ValueProvider and records errors in the parent's ModelState, the
        /// same objects the ValueProvider and ModelState properties here expose.
        /// </summary>
        public void UpdateModel<T>(T model) where T:class
        {
            mParent.CallUpdateModel<T>(model);
        }

        public void UpdateModel<T>(T model, string prefix) where T:class
        {
            mParent.CallUpdateModel<T>(model, prefix);
        }

        #endregion

        #region ControllerBase Calls

        /// <summary>
        /// The read-only pass-throughs from here down to User return whatever the parent holds at
        /// that moment, so they reflect the request the parent was initialized with.
        /// </summary>
        public HttpContextBase HttpContext
        {
            get { return mParent.HttpContext; }
        }

        public ModelStateDictionary ModelState
        {
            get { return mParent.ModelState; }
        }

        public HttpRequestBase Request
        {
            get { return mParent.Request; }
        }

        public HttpResponseBase Response
        {
            get { return mParent.Response; }
        }

        public System.Web.Routing.RouteData RouteData
        {
            get { return mParent.RouteData; }
        }

        public HttpServerUtilityBase Server
        {
            get { return mParent.Server; }
        }

        public HttpSessionStateBase Session
        {
            get { return mParent.Session; }
        }

        public ITempDataProvider TempDataProvider
        {
            get { return mParent.TempDataProvider; }
            set { mParent.TempDataProvider = value; }
        }

        public UrlHelper Url
        {
            get { return mParent.Url; }
            set { mParent.Url = value; }
        }

        public System.Security.Principal.IPrincipal User
        {
            get { return mParent.User; }
        }

        /// <summary>
        /// Assigning here replaces the parent's context, from which Controller reads the
        /// request-bound properties above, so all of them change with it.
        /// </summary>
        public ControllerContext ControllerContext
        {
            get
            {
                return mParent.ControllerContext;
            }
            set
            {
                mParent.ControllerContext = value;
            }
        }

        public TempDataDictionary TempData
        {
            get
            {
                return mParent.TempData;
            }
            set
            {
                mParent.TempData = value;
            }
        }

        public bool ValidateRequest
        {
            get
            {
                return mParent.ValidateRequest;
            }
            set
            {
                mParent.ValidateRequest = value;
            }
        }

        /// <summary>
        /// The parent's source of request values; assigning here replaces it for later binding.
        /// </summary>
        public IValueProvider ValueProvider
        {
            get
            {
                return mParent.ValueProvider;
            }
            set
            {
                mParent.ValueProvider = value;
            }
        }

        /// <summary>
        /// Views built by View and PartialView below are created on the parent, so they carry the
        /// parent's ViewData, including anything assigned through this property.
        /// </summary>
        public ViewDataDictionary ViewData
        {
            get
            {
                return mParent.ViewData;
            }
            set
            {
                mParent.ViewData = value;
            }
        }

        #endregion

        #region Controller Calls

        #region View methods
        /// <summary>
        /// With no name given, the view is chosen from the action name in the parent's RouteData,
        /// not from the name of the container method that called this.
        /// </summary>
        protected ViewResult View()
        {
            return mParent.CallView();
        }

        /// <summary>
        /// Passing a string here binds to View(string viewName) instead, because C# prefers the
        /// string overload. Cast the value to object to send it as a model.
        /// </summary>
        protected ViewResult View(object model)
        {
            return mParent.CallView(model);
        }

        protected ViewResult View(string viewName)
        {
            return mParent.CallView(viewName);
        }

        protected ViewResult View(string viewName, string masterName)
        {
            return mParent.CallView(viewName, masterName);
        }

        protected ViewResult View(string viewName, object model)
        {
            return mParent.CallView(viewName, model);
        }

        protected ViewResult View(string viewName, string masterName, object model)
        {
            return mParent.CallView(viewName, masterName, model);
        }

        protected ViewResult View(IView view)
        {
            return mParent.CallView(view);
        }

        protected ViewResult View(IView view, object model)
        {
            return mParent.CallView(view, model);
        }
        #endregion

        protected ContentResult Content(string content)
        {
            return mParent.CallContent(content);
        }

        protected ContentResult Content(string content, string contentType)
        {
            return mParent.CallContent(content, contentType);
        }

        protected ContentResult Content(string content, string contentType, Encoding contentEncoding)
        {
            return mParent.CallContent(content, contentType, contentEncoding);
        }

        /// <summary>
        /// Runs Controller's ExecuteCore on the parent, which picks and invokes an action from the
        /// parent's RouteData. An ExecuteCore override in a subclass of MvcExController is not
        /// reached through this call.
        /// </summary>
        protected void ExecuteCore()
        {
            mParent.CallExecuteCore();
        }

        /// <summary>
        /// The File overloads differ by source: a byte array, an open stream, or a file path.
        /// Giving fileDownloadName asks the browser to save the file under that name.
        /// </summary>
        protected FileContentResult File(byte[] fileContents, string contentType)
        {
            return mParent.CallFile(fileContents, contentType);
        }

        protected FileContentResult File(byte[] fileContents, string contentType, string fileDownloadName)
        {
            return mParent.CallFile(fileContents, contentType, fileDownloadName);
        }

        protected FileStreamResult File(System.IO.Stream fileStream, string contentType)
        {
            return mParent.CallFile(fileStream, contentType);
        }

        protected FileStreamResult File(System.IO.Stream fileStream, string contentType, string fileDownloadName)
        {
            return mParent.CallFile(fileStream, contentType, fileDownloadName);
        }

        protected FilePathResult File(string fileName, string contentType)
        {
            return mParent.CallFile(fileName, contentType);
        }

        protected FilePathResult File(string fileName, string contentType, string fileDownloadName)
        {
            return mParent.CallFile(fileName, contentType, fileDownloadName);
        }

        /// <summary>
        /// Controller's version, reached through the parent, raises an HTTP 404 error for
        /// actionName.
        /// </summary>
        protected void HandleUnknownAction(string actionName)
        {
            mParent.CallHandleUnknownAction(actionName);
        }

        protected JavaScriptResult JavaScript(string script)
        {
            return mParent.CallJavaScript(script);
        }

        /// <summary>
        /// No overload here takes a JsonRequestBehavior, so the parent's default for that setting
        /// applies to every JsonResult built through the container.
        /// </summary>
        protected JsonResult Json(object data)
        {
            return mParent.CallJson(data);
        }

        protected JsonResult Json(object data, string contentType)
        {
            return mParent.CallJson(data, contentType);
        }

        protected JsonResult Json(object data, string contentType, Encoding contentEncoding)
        {
            return mParent.CallJson(data, contentType, contentEncoding);
        }
 
        protected void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            mParent.CallInitialize(requestContext);
        }

        /// <summary>
        /// Each filter hook calls Controller's own version on the parent, so overrides of these
        /// hooks in a subclass of MvcExController are not run by it.
        /// </summary>
        protected void OnActionExecuting(ActionExecutingContext filterContext)
        {
            mParent.CallOnActionExecuting(filterContext);
        }

        

        protected void OnActionExecuted(ActionExecutedContext filterContext)
        {
            mParent.CallOnActionExecuted(filterContext);
        }

        protected void OnAuthorization(AuthorizationContext filterContext)
        {
            mParent.CallOnAuthorization(filterContext);
        }

        

        protected void OnException(ExceptionContext filterContext)
        {
            mParent.CallOnException(filterContext);
        }

        

        protected void OnResultExecuted(ResultExecutedContext filterContext)
        {
            mParent.CallOnResultExecuted(filterContext);
        }

        

        protected void OnResultExecuting(ResultExecutingContext filterContext)
        {
            mParent.CallOnResultExecuting(filterContext);
        }

        #region Partial View methods
        protected PartialViewResult PartialView()
        {
            return mParent.CallPartialView();
        }

        protected PartialViewResult PartialView(object model)
        {
            return mParent.CallPartialView(model);
        }

        protected PartialViewResult PartialView(string viewName)
        {
            return mParent.CallPartialView(viewName);
        }

        protected PartialViewResult PartialView(string viewName, object model)
        {
            return mParent.CallPartialView(viewName, model);
        }
        #endregion
        #region Redirect methods
        /// <summary>
        /// Redirect sends the browser to url as given. The RedirectToAction and RedirectToRoute
        /// overloads below build the target URL from route values.
        /// </summary>
        protected RedirectResult Redirect(string url)
        {
            return mParent.CallRedirect(url);
        }

        protected RedirectToRouteResult RedirectToAction(string actionName)
        {
            return mParent.CallRedirectToAction(actionName);
        }

        protected RedirectToRouteResult RedirectToAction(string actionName, object routeValues)
        {
            return mParent.CallRedirectToAction(actionName, routeValues);
        }

        protected RedirectToRouteResult RedirectToAction(string actionName, System.Web.Routing.RouteValueDictionary routeValues)
        {
            return mParent.CallRedirectToAction(actionName, routeValues);
        }

        /// <summary>
        /// A string second argument is taken as controllerName. An anonymous object such as new {
        /// id = 5 } picks the routeValues overload instead.
        /// </summary>
        protected RedirectToRouteResult RedirectToAction(string actionName, string controllerName)
        {
            return mParent.CallRedirectToAction(actionName, controllerName);
        }

        protected RedirectToRouteResult RedirectToAction(string actionName, string controllerName, object routeValues)
        {
            return mParent.CallRedirectToAction(actionName, controllerName, routeValues);
        }

        protected RedirectToRouteResult RedirectToAction(string actionName, string controllerName, System.Web.Routing.RouteValueDictionary routeValues)
        {
            return mParent.CallRedirectToAction(actionName, controllerName, routeValues);
        }

        protected RedirectToRouteResult RedirectToRoute(object routeValues)
        {
            return mParent.CallRedirectToRoute(routeValues);
        }

        protected RedirectToRouteResult RedirectToRoute(System.Web.Routing.RouteValueDictionary routeValues)
        {
            return mParent.CallRedirectToRoute(routeValues);
        }

        protected RedirectToRouteResult RedirectToRoute(string routeName)
        {
            return mParent.CallRedirectToRoute(routeName);
        }

        protected RedirectToRouteResult RedirectToRoute(string routeName, object routeValues)
        {
            return mParent.CallRedirectToRoute(routeName, routeValues);
        }

        protected RedirectToRouteResult RedirectToRoute(string routeName, System.Web.Routing.RouteValueDictionary routeValues)
        {
            return mParent.CallRedirectToRoute(routeName, routeValues);
        }
        #endregion

        #endregion

    }
}
