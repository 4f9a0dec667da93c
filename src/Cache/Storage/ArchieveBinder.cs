using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Aldavo.Cache.Storage
{
    /// <summary>
    /// Lets the data file keep and bring back only the types of the framework's core
    /// library, of the cache and of the program itself. Any other type is refused.
    /// </summary>
    public class ArchieveBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Type.GetType returns null for a name it can't resolve, and that is refused the same
            // way as a foreign type.
            Type type = Type.GetType(typeName + ", " + assemblyName);

            if (null == type || false == IsArchievable(type))
                throw (new SerializationException("The data file holds a type the cache does not load: " + typeName));
            return type;
        }

        public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            if (false == IsArchievable(serializedType))
                throw (new SerializationException("The cache does not keep a type it can't load: " + serializedType.FullName));
            // With null names the formatter writes the type's own assembly and type names.
            assemblyName = null;
            typeName = null;
        }

        private static bool IsArchievable(Type type)
        {
            // Whole assemblies are matched. LinkedList<int> from another library assembly is
            // refused even though its argument is a core type.
            return type.Assembly == typeof(object).Assembly || type.Assembly == typeof(CacheItem).Assembly || type.Assembly == Assembly.GetEntryAssembly();
        }
    }
}
