/*
 * Tests the WSSystem singleton with a project folder that is unique to this run. Settings written
 * by one WSProject are read back by a new one on the same folder. AutoRecogCardtoDB returns ids
 * before the insertion runs and then reports an inserted card or a missing front image through
 * OnCardInserted. NotifyOptionModify passes the sender and id to a listener unchanged. Each test
 * removes its handler because the events belong to the shared singleton.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using WSBKernel;
using WSBSystem;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The system as the wizard uses it, with its project in a new folder.
    /// </summary>
    public class WSSystemTests
    {
        /// <summary>
        /// The new Guid folder means no settings file exists at the start, so the never-saved
        /// checks hold.
        /// </summary>
        private static readonly string s_strFolder = Path.Combine(Path.GetTempPath(), "WSAScanWzdTests", Guid.NewGuid().ToString());

        static WSSystemTests()
        {
            // The static constructor runs before the first test instance, so WSB_PROJECT_DIR is
            // set before the singleton first reads it. The singleton reads it only once.
            Environment.SetEnvironmentVariable("WSB_PROJECT_DIR", s_strFolder);
        }

        /// <summary>Queues what is posted, to be run when the test says.</summary>
        private class PostedContext : SynchronizationContext
        {
            public readonly Queue<Action> Posted = new Queue<Action>();

            /// <summary>
            /// Callbacks are queued instead of run, so the test decides when the card insertion
            /// happens.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                Posted.Enqueue(() => d(state));
            }
        }

        [Fact]
        public void Settings_AreReadBackByALaterStart_AndNeverSavedAreEmpty()
        {
            WSProject project = WSSystem.GetSystem().GetCurrProject();
            WRECOG_CharSet firstCharSet = WSSystem.GetSystem().GetKernelSet()[0].uID;
            string strValue;
            project.GetSettingValue("Scan.setting", "Scan", "IsAutoScan", out strValue);
            Assert.True(string.IsNullOrEmpty(strValue));
            // LangBack falls back to the kernel's first charset because Project.setting does not
            // exist yet.
            Assert.Equal(firstCharSet, project.LangBack);

            project.SetSettingValue("Scan.setting", "Scan", "IsAutoScan", true.ToString());
            project.SetSettingValue("Scan.setting", "Scan", "DoubleSide", false.ToString());
            project.LangBack = WRECOG_CharSet.CS_JAPANESE;

            // A separate WSProject has no shared state with the first one, so these reads come
            // only from the files.
            WSProject later = new WSProject(s_strFolder);
            later.GetSettingValue("Scan.setting", "Scan", "IsAutoScan", out strValue);
            Assert.Equal(true.ToString(), strValue);
            later.GetSettingValue("Scan.setting", "Scan", "DoubleSide", out strValue);
            Assert.Equal(false.ToString(), strValue);
            Assert.Equal(WRECOG_CharSet.CS_JAPANESE, later.LangBack);
            // Project.setting now exists but has no LangFront key, so the fallback still applies.
            Assert.Equal(firstCharSet, later.LangFront);
        }

        [Fact]
        public void AutoRecogCardtoDB_InsertsTheCardOnTheCallersContext_AfterReturningItsId()
        {
            WSSystem system = WSSystem.GetSystem();
            string strFront = Path.Combine(s_strFolder, "front.jpg");
            Directory.CreateDirectory(s_strFolder);
            File.WriteAllBytes(strFront, new byte[] { 0xFF, 0xD8 });
            XRecogParam param = new XRecogParam
            {
                FrontFile = strFront, BackFile = "", FrontCharset = WRECOG_CharSet.CS_ENGLISH,
                BackCharset = WRECOG_CharSet.CS_JAPANESE, CateID = 3, LabelID = 5,
            };
            List<CardEventArgs> rEvents = new List<CardEventArgs>();
            WSEvent.EventCard handler = (sender, e) => rEvents.Add(e);
            PostedContext ctx = new PostedContext();
            system.GetEvent().OnCardInserted += handler;
            SynchronizationContext.SetSynchronizationContext(ctx);
            try
            {
                ulong ulFirst = system.AutoRecogCardtoDB(param);
                // This parameter sets only FrontFile. The file exists, so this card is inserted
                // too.
                ulong ulSecond = system.AutoRecogCardtoDB(new XRecogParam { FrontFile = strFront });
                Assert.True(ulSecond > ulFirst);
                // No event has fired yet, because both insertions are waiting in the queue.
                Assert.Empty(rEvents);

                // Running the queue on the test thread gives the events in the order they were
                // posted.
                while (ctx.Posted.Count > 0)
                    ctx.Posted.Dequeue()();

                Assert.Equal(new[] { ulFirst, ulSecond }, rEvents.ConvertAll(e => e.ulRecogID));
                WSCard card = Assert.Single(rEvents[0].rCardList);
                Assert.Equal(strFront, card.FrontFile);
                Assert.Equal(WRECOG_CharSet.CS_JAPANESE, card.BackCharset);
                Assert.Equal(3, card.CateID);
                Assert.Equal(5, card.LabelID);
                // InsertCard sets Success on the caller's own XRecogParam object.
                Assert.True(param.Success);
            }
            finally
            {
                // Clearing the context stops later code on this thread from posting into a queue
                // that nothing runs.
                SynchronizationContext.SetSynchronizationContext(null);
                system.GetEvent().OnCardInserted -= handler;
            }
        }

        [Fact]
        public void AutoRecogCardtoDB_WithoutTheFrontImage_InsertsNothingAndLogsAWarning()
        {
            WSSystem system = WSSystem.GetSystem();
            // No context is set here, so the insertion may run on another thread, and the test
            // waits on done.
            XRecogParam param = new XRecogParam { FrontFile = Path.Combine(s_strFolder, "gone.jpg") };
            CardEventArgs inserted = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            WSEvent.EventCard handler = (sender, e) => { inserted = e; done.Set(); };
            system.GetEvent().OnCardInserted += handler;
            try
            {
                ulong ulRecogID = system.AutoRecogCardtoDB(param);
                // Wait returns false after ten seconds without the event, which fails the test
                // instead of hanging it.
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal(ulRecogID, inserted.ulRecogID);
                Assert.Empty(inserted.rCardList);
                Assert.False(param.Success);
                // The log is written to the same folder as the project, which here is the test
                // folder.
                string strLog = File.ReadAllText(Path.Combine(s_strFolder, "WSSystem.log"));
                Assert.Contains("LV_WARNING", strLog);
                Assert.Contains("gone.jpg", strLog);
            }
            finally
            {
                system.GetEvent().OnCardInserted -= handler;
            }
        }

        [Fact]
        public void NotifyOptionModify_ReachesTheListener()
        {
            WSEvent ev = WSSystem.GetSystem().GetEvent();
            object button = new object();
            object notifier = null;
            OptionID? optionID = null;
            WSEvent.EventOption handler = (sender, id) => { notifier = sender; optionID = id; };
            ev.OnOptionModify += handler;
            ev.NotifyOptionModify(button, OptionID.E_OPTION_RECOG_PARAM);
            // The handler is removed before the asserts, so the singleton's event keeps no
            // listener from this test.
            ev.OnOptionModify -= handler;

            Assert.Same(button, notifier);
            Assert.Equal(OptionID.E_OPTION_RECOG_PARAM, optionID);
        }
    }
}
