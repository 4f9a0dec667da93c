using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Aldavo.Cache.Storage
{
    /// <summary>
    /// Lets the data file bring back only the types of the framework's core library,
    /// of the cache and of the program itself. Any other type in the file is refused.
    /// </summary>
    public class ArchieveBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);

            if (null == type || (type.Assembly != typeof(object).Assembly && type.Assembly != typeof(CacheItem).Assembly && type.Assembly != Assembly.GetEntryAssembly()))
                throw (new SerializationException("The data file holds a type the cache does not load: " + typeName));
            return type;
        }
    }
}
