/*
 * Checks that each class listed in LicensedCalls refuses to load without a licence. The static
 * initialiser throws LicenseException, and the runtime wraps it in TypeInitializationException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Automation.Common.Communication;
using Automation.Common.Player;
using Automation.Common.ROI;
using Xunit;

namespace Automation.Common.Tests
{
    [Collection("AppFolder")]
    public class LicenceTests
    {
        /// <summary>
        /// Each row pairs a short type name with an action that touches that type, either by
        /// construction or through a static or instance call, so that its type initialiser runs.
        /// </summary>
        public static IEnumerable<object[]> LicensedCalls()
        {
            yield return new object[] { "Server", (Action)(() => new Server()) };
            yield return new object[] { "AsynchronousClient", (Action)(() => AsynchronousClient.StartClient("run")) };
            yield return new object[] { "Subprocess", (Action)(() => Subprocess.RunProgram("echo", "hello", 1000)) };
            yield return new object[] { "ROILogClass", (Action)(() => new ROILogClass().WriteToRoiLogFile()) };
        }

        [Theory]
        [MemberData(nameof(LicensedCalls))]
        public void LicensedClassIsRefused(string name, Action call)
        {
            TypeInitializationException refusal = Assert.Throws<TypeInitializationException>(call);
            Assert.IsType<LicenseException>(refusal.InnerException);
            // TypeName holds the full type name including the namespace, so the short name is
            // matched at its end.
            Assert.EndsWith(name, refusal.TypeName);
        }
    }
}
