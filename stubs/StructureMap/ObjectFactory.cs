// Stand-in for StructureMap 2's static ObjectFactory, which the only StructureMap served here (4.7.1)
// no longer has. It holds only GetInstance(Type), the member MvcExStructureMapContainer calls, and
// hands each call on to one StructureMap 4 Container, which builds concrete classes and their
// constructor arguments by itself.
using System;

namespace StructureMap
{
    public static class ObjectFactory
    {
        private static readonly Container sContainer = new Container();

        public static object GetInstance(Type pluginType)
        {
            return sContainer.GetInstance(pluginType);
        }
    }
}
