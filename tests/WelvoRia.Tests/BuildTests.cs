using Xunit;

namespace WelvoRia.Tests
{
    public class BuildTests
    {
        [Fact]
        public void RunsUnderMono()
        {
            Assert.NotNull(System.Type.GetType("Mono.Runtime"));
        }
    }
}
