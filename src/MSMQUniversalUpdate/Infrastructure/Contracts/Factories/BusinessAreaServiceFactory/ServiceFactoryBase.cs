using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Threading;
using Encore.BusinessAreas.Infrastructure.Contracts.Configuration;

namespace Encore.BusinessAreas.Infrastructure.Contracts
{
    /// <summary>
    /// Base class for all Factories
    /// </summary>
    public abstract class BAFactoryBase
    {
        /// <summary>
        /// Drive this method to return the collection of items to be registered by this factory
        /// </summary>
        /// <returns>the enumerable of Types</returns>
        protected abstract IEnumerable<TypeDefinition> RegisterSupportedTypes();

        /// <summary>
        /// Helper method to instantiate new type instances at runtime
        /// </summary>
        /// <typeparam name="T">the interface that was used to reference the type instance to be created</typeparam>
        /// <param name="constructorArgs">an array of parameters to pass to the constructor</param>
        /// <returns>a new instance of the class that fulfils the type that is requested</returns>
        protected T GetObjectWithParameters<T>(params object[] constructorArgs)
        {
            // We only do this once per factory type
            lock ( _typeLock )
            {
                // Only one thread populates a given factory type. The inner Dictionary is written
                // only here, under the lock.
                if ( !_typesByFactory.ContainsKey(GetType()) )
                {
                    PopulateTypes();
                }
            }

            // Requesting an interface the factory did not register fails here rather than in
            // Activator.
            if ( !( _typesByFactory.ContainsKey(GetType()) && _typesByFactory[GetType()].ContainsKey(typeof(T)) ) )
            {
                throw new TypeLoadException("Unable to load type: " + typeof(T).Name);
            }

            // Creates a new instance on every call. The constructor is chosen to match
            // constructorArgs.
            return (T)Activator.CreateInstance(_typesByFactory[GetType()][typeof(T)], constructorArgs);
        }

        /// <summary>
        /// Helper method to instantiate new type instances at runtime
        /// </summary>
        /// <typeparam name="T">the interface that was used to reference the type instance to be created</typeparam>
        /// <returns>a new instance of the class that fulfils the type that is requested</returns>
        public T GetObject<T>()
        {
            // With no arguments, the implementation needs a public parameterless constructor.
            return GetObjectWithParameters<T>(new object[] { });
        }

        /// <summary>
        /// Populates types in order for this factory to fulfil its role
        /// </summary>
        private void PopulateTypes()
        {
            // add a new dictionary for the derived factory class, if one does not already exist
            if ( !_typesByFactory.ContainsKey(GetType()) )
            {
                // The registrations are keyed by the derived factory type, so each factory
                // subclass keeps its own interface map.
                _typesByFactory.TryAdd(GetType(), new Dictionary<Type, Type>());
            }

            string lastAssemblyName = null;
            Assembly assembly = null;

            foreach ( var typeDef in RegisterSupportedTypes() )
            {
                // check for overriding specifications
                if ( CheckOverride(typeDef) ) // override was found and has been registered
                {
                    continue;
                }

                // save processing if the assembly has not changed (this does not need to be cached as Load will have already been called)
                if ( lastAssemblyName != typeDef.AssemblyName )
                {
                    lastAssemblyName = typeDef.AssemblyName;
                    assembly = Assembly.Load(typeDef.AssemblyName);
                }

                LoadType(assembly, typeDef);
            }
        }

        /// <summary>
        /// Checks for override configurations
        /// </summary>
        /// <param name="typeDef">the type definition of the assembly to check configuration for</param>
        /// <returns>true if an override was found and registered</returns>
        private bool CheckOverride(TypeDefinition typeDef)
        {
            if ( _overrides != null )
            {
                // A factory-specific override, e.g. "Ns.MyFactoryNs.IRepo", takes precedence over
                // the global interface-only entry.
                var overrideConfig = _overrides.Overrides[GetType().FullName + typeDef.Interface.FullName];

                if ( overrideConfig == null )
                {
                    overrideConfig = _overrides.Overrides[typeDef.Interface.FullName];
                }

                // Returning true makes PopulateTypes skip the default definition, so the interface
                // is registered only once.
                if ( overrideConfig != null )
                {
                    var overrideTypeDef = new TypeDefinition
                    {
                        AssemblyName = overrideConfig.Assembly,
                        Interface = typeDef.Interface,
                        ClassName = overrideConfig.Class
                    };

                    var assembly = Assembly.Load(overrideConfig.Assembly);

                    LoadType(assembly, overrideTypeDef);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Loads the type info into the assembly cache
        /// </summary>
        /// <param name="assembly">the assembly containing the type</param>
        /// <param name="typeDef">the type definition to load</param>
        private void LoadType(Assembly assembly, TypeDefinition typeDef)
        {
            // Each interface maps to exactly one class per factory. A duplicate in
            // RegisterSupportedTypes throws.
            if ( _typesByFactory[GetType()].ContainsKey(typeDef.Interface) )
            {
                throw new Exception("Multiple types cannot be registered in the same factory. " + typeDef.Interface.FullName + " is ambiguous in factory " + GetType().FullName);
            }

            var type = assembly.GetType(typeDef.ClassName);

            // Assembly.GetType returns null rather than throwing when the class name is not found.
            if ( type == null )
            {
                throw new Exception("Type not found: " + typeDef.ClassName + " in assembly " + typeDef.AssemblyName + " registered by factory " + GetType().FullName);
            }

            _typesByFactory[GetType()].Add(typeDef.Interface, type);
        }

        /// <summary>
        /// Definition of a Type
        /// </summary>
        protected class TypeDefinition
        {
            /// <summary>
            /// The name of the concrete type that is to be registered by the factory
            /// </summary>
            public string ClassName { get; set; }

            /// <summary>
            /// The name of the assembly that needs to be loaded, to find the concrete type defined in ClassName
            /// </summary>
            public string AssemblyName { get; set; }

            /// <summary>
            /// The interface type that refers to a concrete type 
            /// </summary>
            public Type Interface { get; set; }
        }

        /// <summary>
        /// Cached types from registered factories
        /// </summary>
        private static ConcurrentDictionary<Type, Dictionary<Type, Type>> _typesByFactory = new ConcurrentDictionary<Type, Dictionary<Type, Type>>();

        /// <summary>
        /// Thread lock object
        /// </summary>
        private static object _typeLock = new object();

        /// <summary>
        /// Configurable overrides for testing
        /// </summary>
        private static FactoryOverrideSection _overrides = ConfigurationManager.GetSection("factoryOverrides") as FactoryOverrideSection;
    }
}
