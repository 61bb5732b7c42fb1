// Stand-in for Unity Test Tools' UnityTest.TestResultState: src/ITestResult.cs names the type and
// uses none of its members.

namespace UnityTest
{
    public enum TestResultState
    {
    }
}
