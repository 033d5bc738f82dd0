/*
 * Tests BAFactoryBase through small factories that each map interfaces to classes of this assembly
 * by name. Each test builds a factory, requests an interface, and checks the concrete type, the
 * constructor arguments or the exception message. TestFactory turns each factory's pairs of
 * interface and short class name into full type definitions.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Encore.BusinessAreas.Infrastructure.Contracts.Tests
{
    public interface IAlpha { }
    public interface IBeta { }
    public interface IScoped { }

    public class Alpha : IAlpha { }
    public class Beta : IBeta { }
    public class Named : IAlpha
    {
        public Named(string name, int count) { Name = name; Count = count; }
        public string Name { get; }
        public int Count { get; }
    }
    public class RegisteredScoped : IScoped { }
    public class GlobalScoped : IScoped { }
    public class FactoryScoped : IScoped { }

    /// <summary>
    /// Stands for a caller's factory: registers the given types of this assembly
    /// </summary>
    public abstract class TestFactory : BAFactoryBase
    {
        /// <summary>
        /// Each pair holds an interface and a class name without namespace; the namespace and
        /// assembly are added when registering.
        /// </summary>
        private readonly (Type Interface, string ClassName)[] _types;

        protected TestFactory(params (Type, string)[] types) { _types = types; }

        protected override IEnumerable<TypeDefinition> RegisterSupportedTypes()
        {
            foreach ( var (iface, className) in _types )
            {
                // The class name is prefixed with TestFactory's namespace and paired with its
                // assembly's simple name, so "Alpha" becomes
                // Encore.BusinessAreas.Infrastructure.Contracts.Tests.Alpha in this test assembly.
                yield return new TypeDefinition { Interface = iface, ClassName = typeof(TestFactory).Namespace + "." + className, AssemblyName = typeof(TestFactory).Assembly.GetName().Name };
            }
        }
    }

    public class TwoTypesFactory : TestFactory { public TwoTypesFactory() : base((typeof(IAlpha), "Alpha"), (typeof(IBeta), "Beta")) { } }
    public class NamedFactory : TestFactory
    {
        public NamedFactory() : base((typeof(IAlpha), "Named")) { }
        /// <summary>
        /// Arguments go in constructor order, matching Named(string name, int count).
        /// </summary>
        public IAlpha Create(string name, int count) { return GetObjectWithParameters<IAlpha>(name, count); }
    }
    public class ScopedFactory : TestFactory { public ScopedFactory() : base((typeof(IScoped), "RegisteredScoped")) { } }
    /// <summary>
    /// It registers the same class as ScopedFactory, so the two override tests can differ only
    /// through settings keyed by factory.
    /// </summary>
    public class OtherScopedFactory : TestFactory { public OtherScopedFactory() : base((typeof(IScoped), "RegisteredScoped")) { } }
    public class AlphaOnlyFactory : TestFactory { public AlphaOnlyFactory() : base((typeof(IAlpha), "Alpha")) { } }
    /// <summary>
    /// IAlpha is registered twice, which the error test expects to be rejected as ambiguous when
    /// the object is requested.
    /// </summary>
    public class TwiceFactory : TestFactory { public TwiceFactory() : base((typeof(IAlpha), "Alpha"), (typeof(IAlpha), "Named")) { } }
    /// <summary>
    /// "Missing" names no class in this assembly, so requesting IAlpha gives the type-not-found
    /// error.
    /// </summary>
    public class MissingClassFactory : TestFactory { public MissingClassFactory() : base((typeof(IAlpha), "Missing")) { } }

    public class BAFactoryBaseTests
    {
        [Fact]
        public void GetObjectReturnsANewInstanceOfEachRegisteredClass()
        {
            var factory = new TwoTypesFactory();

            Assert.IsType<Alpha>(factory.GetObject<IAlpha>());
            Assert.IsType<Beta>(factory.GetObject<IBeta>());
            // The two results are compared by reference and must differ, so each call builds a new
            // object.
            Assert.NotSame(factory.GetObject<IAlpha>(), factory.GetObject<IAlpha>());
        }

        [Fact]
        public void GetObjectWithParametersHandsTheArgumentsToTheConstructor()
        {
            var named = Assert.IsType<Named>(new NamedFactory().Create("first", 2));

            Assert.Equal("first", named.Name);
            Assert.Equal(2, named.Count);
        }

        [Fact]
        public void GlobalOverrideReplacesTheRegisteredClass()
        {
            // OtherScopedFactory registers RegisteredScoped, yet GlobalScoped is expected, so an
            // override for all factories takes precedence over the registration.
            Assert.IsType<GlobalScoped>(new OtherScopedFactory().GetObject<IScoped>());
        }

        [Fact]
        public void FactoryOverrideWinsOverTheGlobalOneInThatFactory()
        {
            // The registration matches OtherScopedFactory's, yet FactoryScoped is expected, so an
            // override for this one factory beats the global one.
            Assert.IsType<FactoryScoped>(new ScopedFactory().GetObject<IScoped>());
        }

        [Fact]
        public void ErrorsNameTheirCause()
        {
            var unregistered = Assert.Throws<TypeLoadException>(() => new AlphaOnlyFactory().GetObject<IBeta>());
            // The message uses the interface's short name, not its full name.
            Assert.Equal("Unable to load type: IBeta", unregistered.Message);

            var twice = Assert.Throws<Exception>(() => new TwiceFactory().GetObject<IAlpha>());
            // Here both the interface and the factory appear with their full names.
            Assert.Equal("Multiple types cannot be registered in the same factory. " + typeof(IAlpha).FullName + " is ambiguous in factory " + typeof(TwiceFactory).FullName, twice.Message);

            var missing = Assert.Throws<Exception>(() => new MissingClassFactory().GetObject<IAlpha>());
            // Only the beginning is compared, because the message then goes on to name the
            // assembly.
            Assert.StartsWith("Type not found: " + typeof(TestFactory).Namespace + ".Missing in assembly ", missing.Message);
        }
    }
}
