/*
 * Prints a greeting from an object built through a factory. GreeterFactory registers PlainGreeter
 * for IGreeter by class and assembly name, and CreateGreeter asks the base class to construct that
 * class with the given name. Main chains construction, creation and Greet in one expression.
 */
using System;
using System.Collections.Generic;
using Encore.BusinessAreas.Infrastructure.Contracts;

namespace FactoryExample
{
    public interface IGreeter
    {
        string Greet();
    }

    public class PlainGreeter : IGreeter
    {
        private readonly string _name;

        public PlainGreeter(string name)
        {
            _name = name;
        }

        public string Greet()
        {
            return "Hello, " + _name;
        }
    }

    public class OverrideGreeter : IGreeter
    {
        private readonly string _name;

        public OverrideGreeter(string name)
        {
            _name = name;
        }

        public string Greet()
        {
            return "Hello from the override, " + _name;
        }
    }

    public class GreeterFactory : BAFactoryBase
    {
        protected override IEnumerable<TypeDefinition> RegisterSupportedTypes()
        {
            // ClassName is namespace-qualified and AssemblyName names the assembly holding it, so
            // the class is located by name rather than through a type reference.
            yield return new TypeDefinition { Interface = typeof(IGreeter), ClassName = "FactoryExample.PlainGreeter", AssemblyName = "FactoryExample" };
        }

        public IGreeter CreateGreeter(string name)
        {
            // The one argument is handed to a constructor taking a string, so when PlainGreeter is
            // the class built, "world" yields "Hello, world".
            return GetObjectWithParameters<IGreeter>(name);
        }
    }

    public static class Program
    {
        public static void Main()
        {
            Console.WriteLine(new GreeterFactory().CreateGreeter("world").Greet());
        }
    }
}
