/*
 * Tests AppLogic's plan actions: building an edited plan, working out its times, saving and
 * reopening it, tracking unsaved changes, and formatting seconds as text. Each plan test starts
 * from MakeNewPlan, so no test depends on the shared static plan that an earlier test left behind.
 * xUnit makes a fresh instance for each test, so each test gets its own temporary file path, which
 * Dispose removes.
 */
using System;
using System.IO;
using Xunit;

namespace ExerciseTimer.Tests
{
    /// <summary>
    /// The main window's plan actions, through AppLogic. AppLogic is static, so these tests stay
    /// in one class and run one after another.
    /// </summary>
    public class AppLogicTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        public void Dispose()
        {
            // File.Delete does not throw when the file is missing, which covers tests that never
            // write one.
            File.Delete(path);
        }

        private static void makeEditedPlan()
        {
            AppLogic.MakeNewPlan();
            AppLogic.CurrentPlan.Name = "Morning";
            AppLogic.CurrentPlan.Sets = 2;
            AppLogic.CurrentPlan.SecondsPerExercise = 20;
            AppLogic.CurrentPlan.SecondsBetweenExercises = 10;
            // The prefixes cover both prefixed and unprefixed names: a time, a time and a break, a
            // prefix that is no number, and a negative prefix.
            AppLogic.CurrentPlan.ExerciseNames.AddRange(
                new[] { "Pushups", "30:Situps", "40:15:Dipps", "x:Lunges", "-25:Squats" });
        }

        [Fact]
        public void PlanTimesComeFromDefaultsAndPrefixes()
        {
            makeEditedPlan();

            int total = AppLogic.CurrentPlan.RecalculatePlanTimes();

            Assert.Equal(new[] { 20, 30, 40, 20, 25 }, AppLogic.CurrentPlan.ExerciseTimes);
            Assert.Equal(new[] { 10, 10, 15, 10, 10 }, AppLogic.CurrentPlan.ExerciseBreaks);
            // Times sum to 20+30+40+20+25 = 135 and breaks to 10+10+15+10+10 = 55, so two sets
            // give 380.
            Assert.Equal((135 + 55) * 2, total);
            Assert.Equal(total, AppLogic.CurrentPlan.TotalPlanSeconds);
        }

        [Fact]
        public void SavedPlanOpensEqual()
        {
            makeEditedPlan();
            // The deep copy keeps the saved values after MakeNewPlan and LoadPlan swap the current
            // plan.
            ExercisePlan saved = AppLogic.CurrentPlan.GetDeepCopy();
            Assert.True(AppLogic.SavePlan(path));

            AppLogic.MakeNewPlan();
            Assert.True(AppLogic.LoadPlan(path));

            Assert.Equal(saved, AppLogic.CurrentPlan);
            Assert.Equal(path, AppLogic.CurrentPlan.FileName);
            Assert.False(AppLogic.PlanHasUnsavedChanges);
        }

        [Fact]
        public void UnsavedChangesLastUntilASaveSucceeds()
        {
            AppLogic.MakeNewPlan();
            Assert.False(AppLogic.PlanHasUnsavedChanges);

            AppLogic.CurrentPlan.ExerciseNames.Add("Pushups");
            Assert.True(AppLogic.PlanHasUnsavedChanges);

            // The GUID folder is never created, so this save fails and the flag must stay set.
            string missingFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "plan.xml");
            Assert.False(AppLogic.SavePlan(missingFolder));
            Assert.True(AppLogic.PlanHasUnsavedChanges);

            Assert.True(AppLogic.SavePlan(path));
            Assert.False(AppLogic.PlanHasUnsavedChanges);
        }

        [Fact]
        public void OpenErrorsKeepTheCurrentPlan()
        {
            makeEditedPlan();
            ExercisePlan current = AppLogic.CurrentPlan;

            // Nothing has been written to this path yet, so the first load fails on a missing
            // file.
            Assert.False(AppLogic.LoadPlan(path));
            File.WriteAllText(path, "<?xml version=\"1.0\"?><Workout><Name>x</Name></Workout>");
            Assert.False(AppLogic.LoadPlan(path));

            Assert.Same(current, AppLogic.CurrentPlan);
        }

        [Fact]
        public void SecondsToTimeString()
        {
            Assert.Equal("00:00:00", AppLogic.SecondsToTimeString(0));
            Assert.Equal("01:02:05", AppLogic.SecondsToTimeString(3725));
            // Hours are not wrapped at 24 and may use more than two digits.
            Assert.Equal("100:00:00", AppLogic.SecondsToTimeString(360000));
        }
    }
}
