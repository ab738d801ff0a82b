/*
 * Checks that XSingleton builds its instance once through a non-public parameterless constructor,
 * and throws when a type has only a public one.
 */
using System;
using XFramework;
using Xunit;

public class XSingletonTests
{
    private class HiddenCtor : XSingleton<HiddenCtor>
    {
        public static int made;
        private HiddenCtor() { made++; }
    }

    private class PublicCtor : XSingleton<PublicCtor>
    {
        public PublicCtor() { }
    }

    [Fact]
    public void InstanceIsMadeOnceThroughTheNonPublicCtor_AndAPublicOnlyCtorThrows()
    {
        HiddenCtor first = HiddenCtor.Instance;
        Assert.Same(first, HiddenCtor.Instance);
        // The counter proves the private constructor ran once across both reads.
        Assert.Equal(1, HiddenCtor.made);
        Assert.True(XSingleton<HiddenCtor>.isActive);

        Exception error = Assert.Throws<Exception>(() => PublicCtor.Instance);
        Assert.Equal("Non-public ctor() not found!", error.Message);
    }
}
