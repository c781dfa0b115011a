/*
 * Checks AppManager's step rules and Strings.IsValidEmail directly, with no phone host, so it
 * needs no PhoneTest setup. The step test builds its own AppManager instead of using
 * AppManager.Instance, which leaves the shared singleton alone.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Cyredor.Tests
{
    public class RulesTests
    {
        [Fact]
        public void CompleteStepMovesTheJobOnAndResetClearsIt()
        {
            var manager = new AppManager();
            // Completing STEP1 with the Key_Number_WO entry both sets the current step and copies
            // "4711" into WorkOrderNumber.
            manager.CompleteStep(AppManager.STEP1, new Dictionary<string, object> { { Constants.Key_Number_WO, "4711" } });
            Assert.Equal(AppManager.STEP1, manager.CurrentStep);
            Assert.Equal("4711", manager.WorkOrderNumber);

            manager.CompleteStep(AppManager.STEP2, null);
            // CompletedAllSteps stays false after STEP2 and turns true only once STEP3 is
            // completed.
            Assert.False(manager.CompletedAllSteps);
            manager.CompleteStep(AppManager.STEP3, null);
            Assert.True(manager.CompletedAllSteps);

            // STEP_NONE clears the number only; an unknown step changes nothing.
            manager.CompleteStep(AppManager.STEP_NONE, null);
            manager.CompleteStep("Step4", null);
            Assert.Null(manager.WorkOrderNumber);
            Assert.Equal(AppManager.STEP3, manager.CurrentStep);

            // WorkPhotos is set to null on purpose: Reset must still leave an empty collection,
            // not null, and drop the photo stream.
            manager.WorkOrderPhoto = new MemoryStream();
            manager.WorkPhotos = null;
            manager.Reset();
            Assert.Equal(AppManager.STEP_NONE, manager.CurrentStep);
            Assert.Null(manager.WorkOrderPhoto);
            Assert.Empty(manager.WorkPhotos);
        }

        /// <summary>
        /// A bracketed IP host passes, while a host with no dot, a one-letter ending or a space
        /// fails; null gives false rather than an exception.
        /// </summary>
        [Theory]
        [InlineData("jan@example.com", true)]
        [InlineData("jan@example.online", true)]
        [InlineData("jan@[127.0.0.1]", true)]
        [InlineData(null, false)]
        [InlineData("jan@example", false)]
        [InlineData("jan example@example.com", false)]
        [InlineData("jan@example.c", false)]
        public void IsValidEmail(string email, bool valid)
        {
            Assert.Equal(valid, Strings.IsValidEmail(email));
        }
    }
}
