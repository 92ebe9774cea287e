/*
 * Registers two lifetimes for one interface on the shared IoCContainer.Instance and checks what
 * each resolve returns.
 */
using Dalnolia.Mobile.IoC;
using Xunit;

namespace Dalnolia.Mobile.Tests;

public class ContainerTests
{
    public interface IContador { }
    public class Contador : IContador { }
    public class OutroContador : IContador { }

    [Fact]
    public void RegisterGivesANewObjectPerResolveAndRegisterSingletonOneSharedInstance()
    {
        IoCContainer.Instance.Register<IContador, Contador>();
        Assert.NotSame(IoCContainer.Instance.Resolve<IContador>(), IoCContainer.Instance.Resolve<IContador>());

        // A registration made after the first resolve is taken, and the later one wins.
        IoCContainer.Instance.RegisterSingleton<IContador, OutroContador>();
        var first = IoCContainer.Instance.Resolve<IContador>();
        Assert.IsType<OutroContador>(first);
        // The Type overload of Resolve must hand back the same singleton instance as the generic
        // overload did.
        Assert.Same(first, IoCContainer.Instance.Resolve(typeof(IContador)));
    }
}
