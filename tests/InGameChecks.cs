using System.Collections.Generic;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs each of the game's own in-game checks (the classes carrying a DynamicTest attribute) in a
/// fresh copy of its scene, built by the program's scene setup.
/// </summary>
public class InGameChecks
{
    static InGameChecks()
    {
        Play.init();
    }

    public static IEnumerable<object[]> checks() =>
        typeof(TestIntBase).Assembly.GetTypes()
            .Where(t => t.IsDefined(typeof(IntegrationTest.DynamicTestAttribute), false))
            .Select(t => new object[] { t.Name });

    [Theory]
    [MemberData(nameof(checks))]
    public void check(string name)
    {
        var failure = IntegrationTest.TestRunner.Run(typeof(TestIntBase).Assembly.GetType(name));
        Assert.Null(failure);
    }
}
