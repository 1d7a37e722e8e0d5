/*
 * Adapts IIocContainer to StructureMap, resolving each requested type through its static
 * ObjectFactory.
 */
using MvcEx.Controllers;
using global::StructureMap;
using System;

namespace MvcEx.StructureMap {
    public class MvcExStructureMapContainer : IIocContainer {
        public object GetInstance(Type t) {
            // Resolves from StructureMap's static, process-wide container, not an injected
            // instance.
            return ObjectFactory.GetInstance(t);
        }
    }
}
