using Xunit;
namespace TelneVo.Tests { public class SmokeTests { [Fact] public void Runs() => Assert.True(true); } }
