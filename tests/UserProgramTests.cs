/*
 * Tests the user program store and the program parser against the real persistence directory and
 * PlayerPrefs. Each test saves, renames, duplicates, deletes or lists programs through one
 * UserProgramManager. It then checks the files, the PlayerPrefs keys and a freshly initialized
 * second manager, so the assertions rest on what was persisted rather than on in-memory state. All
 * tests share one on-disk store, so the constructor and Dispose both remove every listed program.
 * The parsing tests pack TestPrograms JSON into EV3A bundles and compare the parsed trees through
 * Shape.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EV3Programs.Unparser;
using Managers;
using Persistence;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class UserProgramTests : IDisposable
    {
        /// <summary>
        /// One packed bundle serves as the content of every saved program, so tests can compare
        /// files against it byte for byte.
        /// </summary>
        private static readonly byte[] Bundle = TestPrograms.PackEV3A(TestPrograms.Full);

        private readonly UserProgramManager manager;

        public UserProgramTests()
        {
            // Cleaning up before the first test too means leftovers from an earlier run cannot
            // appear in listings, such as the exact three names expected in the ordering test.
            Dispose();
            manager = NewManager();
        }

        /// <summary>Deletes every program on disk, with its key.</summary>
        public void Dispose()
        {
            // A separate manager does the cleanup, because when the constructor calls this the
            // manager field is not yet assigned.
            UserProgramManager cleaner = NewManager();
            foreach (UserProgram program in cleaner.GetSortedList())
            {
                cleaner.RemoveUserProgram(program.Name);
            }
        }

        [Fact]
        public void CreatesANewProgramFileWithItsKeyWhenItIsSaved()
        {
            UserProgram created = manager.CreateNewUserProgram();
            // A new program has no file until it is saved.
            Assert.False(created.Exists());
            created.Bytes = Bundle;
            manager.SaveUserProgram(created);

            // With no name taken, the default name is "Program" and its file is Program.ev3a in
            // the persistent data directory.
            Assert.Equal(Path.Combine(Application.persistentDataPath, "Program.ev3a"), created.Path);
            Assert.Equal(Bundle, File.ReadAllBytes(created.Path));
            // The PlayerPrefs key for a program stores a small JSON object holding its guid.
            Assert.Equal("{\"guid\":\"" + created.guid + "\"}", PlayerPrefs.GetString(UserProgramManager.ProgramStorageKey("Program")));
            // With "Program" now taken, the next default name gets the suffix " 1".
            Assert.Equal("Program 1", manager.CreateNewUserProgram().Name);
            UserProgram listed = Assert.Single(NewManager().GetSortedList());
            Assert.Equal(created.guid, listed.guid);
        }

        [Fact]
        public void ListsUnsavedProgramsFirstThenTheMostRecentlySaved()
        {
            // The write times are set back after saving, so the order comes from the timestamps
            // and not from the save order: Newer is one hour old and Older two hours old.
            File.SetLastWriteTimeUtc(Save("Newer").Path, DateTime.UtcNow.AddHours(-1));
            File.SetLastWriteTimeUtc(Save("Older").Path, DateTime.UtcNow.AddHours(-2));
            // This program is added but never saved, so it must sort ahead of both saved ones; its
            // '?' is expected back as '_'.
            manager.AddUserProgram(manager.CreateNewUserProgramFromByteArray(Bundle, "Imported?"), string.Empty);

            Assert.Equal(new[] { "Imported_", "Newer", "Older" }, manager.GetSortedList().Select(p => p.Name));
        }

        [Fact]
        public void RenamesTheFileAndItsKey()
        {
            string guid = Save("Robot").guid;
            string renamedFrom = null;
            // The handler records the second argument, which on a rename is expected to be the old
            // name.
            manager.onProgramSaved += (program, from) => renamedFrom = from;

            Assert.True(manager.RenameUserProgram("Robot", "Rover 2"));

            Assert.Equal("Robot", renamedFrom);
            Assert.False(File.Exists(UserProgramManager.PathForProgramName("Robot")));
            Assert.False(PlayerPrefs.HasKey(UserProgramManager.ProgramStorageKey("Robot")));
            UserProgram renamed = NewManager().GetSavedUserProgram("Rover 2");
            Assert.Equal(Bundle, renamed.Bytes);
            Assert.Equal(guid, renamed.guid);
        }

        /// <summary>
        /// The cases are an empty name, a name with a slash, a non-ASCII letter, the name of
        /// another saved program, and the unchanged name itself.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("Robot/1")]
        [InlineData("Røbot")]
        [InlineData("Other")]
        [InlineData("Robot")]
        public void RefusesANameTheNameRulesRefuseAndChangesNothing(string newName)
        {
            Save("Other");
            string guid = Save("Robot").guid;

            Assert.False(manager.RenameUserProgram("Robot", newName));

            // Only the set of names is compared, not their order.
            Assert.Equal(new[] { "Other", "Robot" }, manager.GetSortedList().Select(p => p.Name).OrderBy(n => n));
            // Rereading the program from disk shows that its key and guid survived the refused
            // rename.
            Assert.Equal(guid, new UserProgram("Robot").guid);
            Assert.Equal(Bundle, File.ReadAllBytes(UserProgramManager.PathForProgramName("Other")));
        }

        [Fact]
        public void DuplicatesUnderAFreeNameWithTheSameContent()
        {
            UserProgram original = Save("Robot");

            UserProgram copy = manager.DuplicateUserProgram("Robot");

            // A copy takes the lowest free numeric suffix, so a second copy becomes "Robot 2".
            Assert.Equal("Robot 1", copy.Name);
            Assert.Equal(Bundle, File.ReadAllBytes(copy.Path));
            // The copy is read back from disk to show that it got a guid of its own.
            Assert.NotEqual(original.guid, NewManager().GetSavedUserProgram("Robot 1").guid);
            Assert.Equal("Robot 2", manager.DuplicateUserProgram("Robot").Name);
        }

        [Fact]
        public void RefusesACopyWhoseNameWouldPass24Characters()
        {
            // This name is 22 characters long, so its copy "… 1" is exactly 24 and is accepted.
            Save("Robot with a long name");
            Save("Robot with longer names");

            Assert.Equal("Robot with a long name 1", manager.DuplicateUserProgram("Robot with a long name").Name);
            // The source name here is 23 characters long, so its copy would be 25: no program is
            // returned and no file is written.
            Assert.Null(manager.DuplicateUserProgram("Robot with longer names"));
            Assert.False(File.Exists(UserProgramManager.PathForProgramName("Robot with longer names 1")));
            // Three programs remain on disk: the two originals and the one accepted copy.
            Assert.Equal(3, NewManager().GetSortedList().Count);
        }

        [Fact]
        public void DeletesTheFileAndItsKey()
        {
            UserProgram program = Save("Robot");

            Assert.True(manager.RemoveUserProgram("Robot"));

            Assert.False(program.Exists());
            Assert.False(PlayerPrefs.HasKey(UserProgramManager.ProgramStorageKey("Robot")));
            Assert.Empty(NewManager().GetSortedList());
        }

        [Fact]
        public void SavedBytesReadBackAndTheDirtyFlagFollowsTheFile()
        {
            var program = new UserProgram("Robot", Bundle);
            // A program built from bytes is dirty, because no file holds those bytes yet.
            Assert.True(program.IsDirty());

            program.Persist();
            var reopened = new UserProgram("Robot");

            Assert.False(program.IsDirty());
            Assert.Equal(Bundle, reopened.Bytes);
            // A program freshly read from disk is clean; changing its content, here turning Drive
            // into Stop, makes it dirty again.
            Assert.False(reopened.IsDirty());
            reopened.Bytes = TestPrograms.PackEV3A(TestPrograms.Full.Replace("Drive", "Stop"));
            Assert.True(reopened.IsDirty());
        }

        [Fact]
        public void ParsesASavedProgramIntoTheModel()
        {
            string json = TestPrograms.Full.Replace("\"color\":\"green\"", "\"color\":\"black\"");
            Program saved = PersistenceUtil.ParseEV3A(new MemoryStream(TestPrograms.PackEV3A(json)));
            var savedIds = new List<string>();
            var renamedIds = new List<string>();

            string shape = Shape(saved.rootScope, savedIds);

            Assert.Equal(1.5f, saved.viewState.scale);
            // The tree holds one comment and a first sequence (predecessor -1) with a loop body
            // and a two-branch case switch. A second sequence, wired from sequence 0, holds a
            // WaitStep.
            Assert.Equal("comment;seq from -1[StartStep MotorStep BrickLightStep LoopStep {seq from -1[PlayToneStep ]}"
                + "CaseSwitchStep {seq from -1[DrawClearStep ]}{seq from -1[PlaySoundFileStep ]}]seq from 0[WaitStep ]", shape);
            // Parsing the same JSON with Parse or with ParseAndRename must produce the same shape.
            Assert.Equal(shape, Shape(PersistenceUtil.Parse(json), new List<string>()));
            Assert.Equal(shape, Shape(PersistenceUtil.ParseAndRename(json), renamedIds));
            // The renamed ids share none with the parsed ones, and because both lists are equally
            // long, the distinct count shows that every renamed id is unique.
            Assert.Empty(savedIds.Intersect(renamedIds));
            Assert.Equal(savedIds.Count, renamedIds.Distinct().Count());
            // The step at index 2 of the root's first sequence is the BrickLightStep, which must
            // resolve to the shared LED-off definition instance.
            Assert.Same(BlockDefs.BlockDefs.m_LED_Off, saved.rootScope.sequences[0].steps[2].step.GetBlockModeDefinition());
        }

        [Fact]
        public void PastesACopiedSelectionUnderNewIdsEachTime()
        {
            // The selection holds ids c1, s1, s2 and b1 to b3, and s2 is wired from s1.
            const string selection = @"{""comments"":[{""color"":""green"",""text"":""Note"",""id"":""c1"",""x0"":5,""y0"":90,""w"":100,""h"":40}],
 ""sequences"":[{""id"":""s1"",""x0"":120,""y0"":40,""steps"":[{""id"":""b1"",""stype"":""Draw-Clear""},{""id"":""b2"",""stype"":""Stop-Sound""}]},
  {""id"":""s2"",""x0"":300,""y0"":40,""wire_from"":""s1"",""steps"":[{""id"":""b3"",""stype"":""Draw-Clear""}]}]}";
            var clipboard = new GameObject("ClipboardManager").AddComponent<ClipboardManager>();
            Assert.True(clipboard.IsEmpty());
            clipboard.Clipboard = new ClipboardManager.ClipboardDef { Content = selection, Type = ClipboardManager.ClipboardContentType.ProgramJSON };
            Assert.False(clipboard.IsEmpty());

            var firstIds = new List<string>();
            var secondIds = new List<string>();
            // Each paste goes through ParseAndRename, so two pastes of the same clipboard content
            // are compared.
            Persistence.Scope first = PersistenceUtil.ParseAndRename(clipboard.Clipboard.Content);

            Assert.Equal("comment;seq from -1[DrawClearStep StopSoundStep ]seq from 0[DrawClearStep ]", Shape(first, firstIds));
            Assert.Equal(Shape(first, new List<string>()), Shape(PersistenceUtil.ParseAndRename(clipboard.Clipboard.Content), secondIds));
            // No id repeats between the two pastes, and none of them reuses an id from the copied
            // text.
            Assert.Empty(firstIds.Intersect(secondIds).Concat(firstIds.Intersect(new[] { "c1", "s1", "s2", "b1", "b2", "b3" })));
            // Pasting keeps each sequence's coordinates.
            Assert.Equal(120f, first.sequences[0].xpos);
        }

        [Theory]
        [InlineData(null, "PK not a zip")]
        [InlineData("Viewstate", "{\"x0\":0,\"y0\":0,\"scale\":1}")]
        [InlineData("Program.ev3j", "{\"sequences\":[{\"id\":\"s1\",\"steps\":[]}]}")]
        public void RefusesABrokenProgramFile(string entry, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            if (entry != null)
            {
                var zip = new ZipWriter();
                zip.AddFile(entry, bytes);
                bytes = zip.Close();
            }

            // The parser throws on each input, while Load returns false for the same bytes.
            Assert.ThrowsAny<Exception>(() => PersistenceUtil.ParseEV3A(new MemoryStream(bytes)));
            Assert.False(new GameObject("PersistenceManager").AddComponent<PersistenceManager>().Load(bytes));
        }

        private static UserProgramManager NewManager()
        {
            var userProgramManager = new GameObject("UserProgramManager").AddComponent<UserProgramManager>();
            // Initialize is called right after the component is added, before the manager is
            // returned for any other call.
            userProgramManager.Initialize();
            return userProgramManager;
        }

        private UserProgram Save(string name)
        {
            UserProgram program = manager.CreateNewUserProgramFromByteArray(Bundle, name);
            manager.SaveUserProgram(program);
            return program;
        }

        /// <summary>Comments, sequences (with the index of the sequence wired to them) and steps, nested scopes in braces; collects the ids.</summary>
        private static string Shape(Persistence.Scope scope, List<string> ids)
        {
            var shape = new StringBuilder();
            foreach (Persistence.Comment comment in scope.comments)
            {
                ids.Add(comment.id);
                shape.Append("comment;");
            }
            foreach (Sequence sequence in scope.sequences)
            {
                ids.Add(sequence.id);
                // IndexOf gives -1 when the predecessor is not in this scope's list, as it is for
                // a first sequence, so "seq from 0" means the sequence is wired from the first
                // one.
                shape.Append("seq from " + scope.sequences.IndexOf(sequence.predecessor) + "[");
                foreach (StepWithID step in sequence.steps)
                {
                    ids.Add(step.id);
                    shape.Append(step.step.GetType().Name + " ");
                    if (step.step is LoopStep loop)
                    {
                        // A loop's body is a scope of its own and is written inside braces through
                        // recursion.
                        shape.Append("{" + Shape(loop.bodyScope, ids) + "}");
                    }
                    if (step.step is CaseSwitchStep caseSwitch)
                    {
                        // Each case branch adds one braced group, so a two-branch switch shows two
                        // groups after its step name.
                        shape.Append(string.Concat(caseSwitch.branches.Select(b => "{" + Shape(b.scope, ids) + "}")));
                    }
                }
                shape.Append("]");
            }
            return shape.ToString();
        }
    }
}
