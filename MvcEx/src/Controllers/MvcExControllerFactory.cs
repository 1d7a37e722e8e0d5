/*
 * Creates MvcEx controllers for ASP.NET MVC. For each request it asks the builder selector for the
 * active builder, asks that builder for a controller type based on the configured base type, and
 * instantiates that type with the factory's IoC container. If any step yields nothing,
 * CreateController returns null. SetIocContainer and SetBaseControllerType change what later
 * requests receive.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using System.Web;

namespace MvcEx.Controllers
{
    public class MvcExControllerFactory : IControllerFactory
    {
        IMvcExControllerBuilderSelector mBuilderProvider;
        IIocContainer mContainer;

        public IIocContainer IocContainer
        {
            get
            {
                return mContainer;
            }
        }

        public void SetIocContainer(IIocContainer container)
        {
            mContainer = container;
        }

        Type mBaseType = null;
        public void SetBaseControllerType(Type type)
        {
            // Rejects types outside the MvcExController hierarchy; typeof(Controller), for
            // example, throws and leaves mBaseType at its previous value.
            if (!typeof(MvcExController).IsAssignableFrom(type))
            {
                throw new InvalidOperationException("Controller Type must be derived from MvcExController");
            }

            mBaseType = type;
        }

        public MvcExControllerFactory(IMvcExControllerBuilderSelector builderProvider)
        {
            mBuilderProvider = builderProvider;
            mContainer = null;
        }

        public MvcExControllerFactory(IMvcExControllerBuilderSelector builderProvider, IIocContainer iocContainer)
        {
            mBuilderProvider = builderProvider;
            mContainer = iocContainer;
        }

        #region IControllerFactory Members

        public IController CreateController(System.Web.Routing.RequestContext requestContext, string controllerName)
        {
            // The check is exact and case-sensitive, so a request for "Favicon.ico" still goes
            // through the builder.
            if (controllerName == "favicon.ico") return null;
            IMvcExControllerBuilder builder = this.mBuilderProvider.GetActiveBuilder();

            if (builder == null)
            {
                return null;
            }

            Type controllerType = builder.GetControllerType(controllerName, mBaseType ?? typeof(MvcExController));
            if (controllerType == null)
            {
                return null;
            }

            // The container is always passed as one argument, even when null, so the chosen type
            // needs a public one-parameter constructor that accepts it.
            return (IController)Activator.CreateInstance(controllerType, this.IocContainer);
        }

        public void ReleaseController(IController controller)
        {
            
        }

        public System.Web.SessionState.SessionStateBehavior GetControllerSessionBehavior(System.Web.Routing.RequestContext requestContext, string controllerName)
        {
            return System.Web.SessionState.SessionStateBehavior.Default;
        }

        #endregion
    }
}
