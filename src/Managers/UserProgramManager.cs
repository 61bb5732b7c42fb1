using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using LEGO.WelraLor.Logger;
using Modi;
using Persistence;
using Undo;
using UnityEngine;

namespace Managers
{
    /// <summary>
    /// Keeps the user's programs: .ev3a files in the persistent data folder, each with its
    /// metadata (the guid) in PlayerPrefs under <see cref="ProgramStorageKey"/>. Creates, names,
    /// saves, duplicates, renames, removes and exports them, and opens and closes the program shown
    /// on the programming canvas.
    /// </summary>
    public class UserProgramManager : Manager
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Extension of the program files kept by the app.
        /// </summary>
        public const string EXTENSION_EV3A = ".ev3a";

        /// <summary>
        /// Extension of the tablet share format. Lower case, since paths are compared after
        /// ToLower.
        /// </summary>
        public const string EXTENSION_EV3M = ".ev3m";

        /// <summary>
        /// Extension of the desktop project format.
        /// </summary>
        public const string EXTENSION_EV3 = ".ev3";

        /// <summary>
        /// A program name is one or more letters A-Z and a-z, digits, spaces, underscores and
        /// hyphens.
        /// </summary>
        public const string REGEX_PROGRAMNAME_VALIDATION = @"^[A-Za-z0-9 _\-]+$";

        /// <summary>
        /// Matches one character that a program name must not hold.
        /// </summary>
        public const string REGEX_PROGRAMNAME_ILLEGAL_CHARS = @"[^A-Za-z0-9 _\-]";

        /// <summary>
        /// Folder below the persistent data path that exported share files are written to.
        /// </summary>
        public const string EXPORT_FOLDER = "Export";

        /// <summary>
        /// Name a new program starts from; taken names get a " n" suffix.
        /// </summary>
        public const string NEW_PROGRAM_NAME = "Program";

        private const string ProgramStorageKeyPrefix = "userprogram.";

        public enum ProgramLoadResult
        {
            Success,
            LoadError,
            NotFound
        }

        public delegate void OnProgramAdded(UserProgram userProgram, bool updatePages);

        public delegate void OnProgramSaved(UserProgram userProgram, string renamedFrom);

        /// <summary>
        /// Raised when a program joins the list. With updatePages false the receiver leaves the
        /// page layout to the caller.
        /// </summary>
        public event OnProgramAdded onProgramAdded;

        /// <summary>
        /// Raised after a program was written to disk (renamedFrom null), or renamed (renamedFrom
        /// holds the old name).
        /// </summary>
        public event OnProgramSaved onProgramSaved;

        /// <summary>
        /// The program open on the programming canvas, or null in the lobby.
        /// </summary>
        public UserProgram CurrentUserProgram { get; private set; }

        /// <summary>
        /// Listed programs by name; filled from disk on first use.
        /// </summary>
        private Dictionary<string, UserProgram> userPrograms;

        /// <summary>
        /// Set when the current program could not be loaded; closing it then leaves its file as it
        /// is instead of overwriting it with the canvas.
        /// </summary>
        private bool currentProgramLoadFailed;

        #region Static helpers

        /// <summary>
        /// Full path of the program file of the given name, e.g. "Robot" gives
        /// "&lt;persistentDataPath&gt;/Robot.ev3a".
        /// </summary>
        public static string PathForProgramName(string name, string folder = UserProgram.PROGRAMS_FOLDER)
        {
            return Path.Combine(Path.Combine(Application.persistentDataPath, folder), name + EXTENSION_EV3A);
        }

        /// <summary>
        /// PlayerPrefs key of the metadata of the program of the given name.
        /// </summary>
        public static string ProgramStorageKey(string name)
        {
            return ProgramStorageKeyPrefix + name;
        }

        /// <summary>
        /// Converts the program to the tablet share format (.ev3m) or the desktop project format
        /// (.ev3) and writes it to the export folder.
        /// </summary>
        /// <returns>Path of the written file.</returns>
        public static string ExportUserProgramToEV3Format(UserProgram userProgram, bool exportForTablet)
        {
            byte[] exported;
            string extension;
            if (exportForTablet)
            {
                exported = PersistenceUtil.ConvertEV3AToEV3M(userProgram);
                extension = EXTENSION_EV3M;
            }
            else
            {
                exported = PersistenceUtil.ConvertEV3AToEV3(userProgram);
                extension = EXTENSION_EV3;
            }

            string exportDir = Path.Combine(Application.persistentDataPath, EXPORT_FOLDER);
            if (!Directory.Exists(exportDir))
            {
                Directory.CreateDirectory(exportDir);
            }

            string exportPath = Path.Combine(exportDir, userProgram.Name + extension);
            File.WriteAllBytes(exportPath, exported);
            logger.Info("Exported '" + userProgram.Name + "' to " + exportPath);
            return exportPath;
        }

        #endregion

        /// <summary>
        /// Lists the programs on disk unless a caller already made it list them.
        /// </summary>
        public override void Initialize()
        {
            if (userPrograms == null)
            {
                ListProgramsOnDisk();
            }
        }

        #region Program list

        /// <summary>
        /// All listed programs, the most recently saved first; programs not yet on disk come
        /// before all others.
        /// </summary>
        public List<UserProgram> GetSortedList()
        {
            return Programs.Values
                .OrderByDescending(p => p.Exists() ? File.GetLastWriteTimeUtc(p.Path) : DateTime.MaxValue)
                .ThenBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// The listed program of that name, or the one saved on disk; null if there is none.
        /// </summary>
        public UserProgram GetSavedUserProgram(string name)
        {
            UserProgram userProgram;
            if (Programs.TryGetValue(name, out userProgram))
            {
                return userProgram;
            }
            if (File.Exists(PathForProgramName(name)))
            {
                userProgram = new UserProgram(name);
                Programs[name] = userProgram;
                return userProgram;
            }

            logger.Warn("No user program named '" + name + "'");
            return null;
        }

        /// <summary>
        /// Lists the program and raises onProgramAdded. A program listed under renamedFrom is
        /// taken off the list.
        /// </summary>
        public void AddUserProgram(UserProgram userProgram, string renamedFrom)
        {
            if (!string.IsNullOrEmpty(renamedFrom))
            {
                Programs.Remove(renamedFrom);
            }
            AddToList(userProgram, true);
        }

        /// <summary>
        /// Writes the program's bytes and metadata to disk, lists it if it is not listed yet and
        /// raises onProgramSaved.
        /// </summary>
        public void SaveUserProgram(UserProgram userProgram)
        {
            userProgram.Persist();
            userProgram.IsNew = false;
            logger.Debug("Saved user program '" + userProgram.Name + "' to " + userProgram.Path);

            UserProgram listed;
            if (!Programs.TryGetValue(userProgram.Name, out listed) || listed != userProgram)
            {
                AddToList(userProgram, true);
            }

            if (onProgramSaved != null)
            {
                onProgramSaved(userProgram, null);
            }
        }

        #endregion

        #region Create, duplicate, rename, remove

        /// <summary>
        /// A new, empty program under a free name. It is listed and written once it is closed.
        /// </summary>
        public UserProgram CreateNewUserProgram()
        {
            UserProgram userProgram = new UserProgram(FreeProgramName(NEW_PROGRAM_NAME), new byte[0]);
            userProgram.IsNew = true;
            return userProgram;
        }

        /// <summary>
        /// A new program holding the given .ev3a bundle, named after programName (characters the
        /// name rules refuse become '_', and a taken name gets a " n" suffix). Neither listed nor
        /// written.
        /// </summary>
        public UserProgram CreateNewUserProgramFromByteArray(byte[] ev3aBytes, string programName)
        {
            UserProgram userProgram = new UserProgram(FreeProgramName(ValidProgramName(programName)), ev3aBytes);
            userProgram.IsNew = true;
            return userProgram;
        }

        /// <summary>
        /// A new program from a tablet share file (.ev3m); see CreateNewUserProgramFromByteArray.
        /// </summary>
        public UserProgram GetUserProgramForEV3M(string name, Stream ev3mStream)
        {
            byte[] ev3aBytes = PersistenceUtil.ConvertEV3MToEV3A(ev3mStream);
            return CreateNewUserProgramFromByteArray(ev3aBytes, name);
        }

        /// <summary>
        /// Writes a copy of the program under a free name derived from its name (e.g. "Robot"
        /// gives "Robot 1") and lists it without updating the lobby pages.
        /// </summary>
        /// <returns>The copy, or null if the program is unknown, the copy's name would pass 24
        /// characters or it could not be copied.</returns>
        public UserProgram DuplicateUserProgram(string name)
        {
            UserProgram original = GetSavedUserProgram(name);
            if (original == null || original.IsEmptyProgram())
            {
                logger.Warn("Cannot duplicate user program '" + name + "': not found");
                return null;
            }

            string copyName = FreeProgramName(name);
            if (copyName.Length > 24)
            {
                logger.Warn("Cannot duplicate user program '" + name + "': the name '" + copyName + "' is longer than 24 characters");
                return null;
            }
            try
            {
                UserProgram copy = new UserProgram(copyName, new byte[0]);
                original.Copy(ref copy);
                copy.Persist();
                AddToList(copy, false);
                logger.Debug("Duplicated user program '" + name + "' as '" + copyName + "'");
                return copy;
            }
            catch (Exception e)
            {
                logger.Error("Cannot duplicate user program '" + name + "' as '" + copyName + "'", e);
                return null;
            }
        }

        /// <summary>
        /// Renames the program: its file and its metadata key follow the new name and
        /// onProgramSaved is raised with the old name. A name the name rules refuse, a taken name
        /// or an unknown program leaves everything as it is.
        /// </summary>
        /// <returns>Whether the program was renamed.</returns>
        public bool RenameUserProgram(string currentName, string newName)
        {
            if (newName == null || !Regex.IsMatch(newName, REGEX_PROGRAMNAME_VALIDATION))
            {
                logger.Warn("Refused to rename '" + currentName + "' to invalid name '" + newName + "'");
                return false;
            }
            if (newName == currentName)
            {
                return false;
            }
            if (!string.Equals(newName, currentName, StringComparison.OrdinalIgnoreCase) && IsProgramNameTaken(newName))
            {
                logger.Warn("Refused to rename '" + currentName + "' to '" + newName + "': name taken");
                return false;
            }

            UserProgram userProgram = GetSavedUserProgram(currentName);
            if (userProgram == null && CurrentUserProgram != null && CurrentUserProgram.Name == currentName)
            {
                userProgram = CurrentUserProgram;
            }
            if (userProgram == null)
            {
                return false;
            }

            string oldPath = userProgram.Path;
            string newPath = Path.Combine(Path.GetDirectoryName(oldPath), newName + Path.GetExtension(oldPath));
            try
            {
                if (File.Exists(oldPath))
                {
                    File.Move(oldPath, newPath);
                }
            }
            catch (Exception e)
            {
                logger.Error("Cannot rename '" + oldPath + "' to '" + newPath + "'", e);
                return false;
            }

            userProgram.Path = newPath;
            PlayerPrefs.DeleteKey(ProgramStorageKey(currentName));
            userProgram.PersistMetadata();

            Programs.Remove(currentName);
            Programs[newName] = userProgram;
            logger.Debug("Renamed user program '" + currentName + "' to '" + newName + "'");

            if (onProgramSaved != null)
            {
                onProgramSaved(userProgram, currentName);
            }
            return true;
        }

        /// <summary>
        /// Deletes the program's file and metadata and takes it off the list.
        /// </summary>
        /// <returns>Whether a program of that name was known.</returns>
        public bool RemoveUserProgram(string name)
        {
            UserProgram userProgram;
            Programs.TryGetValue(name, out userProgram);
            string path = userProgram != null ? userProgram.Path : PathForProgramName(name);
            bool existed = userProgram != null || File.Exists(path);

            if (File.Exists(path))
            {
                File.Delete(path);
            }
            PlayerPrefs.DeleteKey(ProgramStorageKey(name));
            Programs.Remove(name);

            logger.Debug("Removed user program '" + name + "'");
            return existed;
        }

        #endregion

        #region Open and close

        /// <summary>
        /// Loads the program onto the programming canvas and makes it the current program. A new,
        /// empty program starts with a Start block. The undo history is cleared and the loaded
        /// state becomes the undo baseline.
        /// </summary>
        public ProgramLoadResult LoadProgram(UserProgram userProgram)
        {
            if (userProgram == null)
            {
                logger.Error("No user program to load");
                return ProgramLoadResult.NotFound;
            }

            CurrentUserProgram = userProgram;
            ProgramLoadResult result;
            if (userProgram.IsEmptyProgram())
            {
                if (userProgram.IsNew)
                {
                    LoaderUtil.LoadProgram(NewProgram());
                    result = ProgramLoadResult.Success;
                }
                else
                {
                    logger.Error("User program '" + userProgram.Name + "' not found at " + userProgram.Path);
                    result = ProgramLoadResult.NotFound;
                }
            }
            else
            {
                try
                {
                    result = AppManager.Instance.PersistenceManager.Load(userProgram.Bytes)
                        ? ProgramLoadResult.Success
                        : ProgramLoadResult.LoadError;
                }
                catch (Exception e)
                {
                    logger.Error("Loading user program '" + userProgram.Name + "' failed", e);
                    result = ProgramLoadResult.LoadError;
                }
            }

            currentProgramLoadFailed = result != ProgramLoadResult.Success;
            ResetUndoHistory();
            return result;
        }

        /// <summary>
        /// Stores the canvas in the current program and writes it if it changed (a new program is
        /// always written and listed), then empties the canvas and the undo history. A program that
        /// failed to load is not written.
        /// </summary>
        public void CloseCurrentProgram()
        {
            UserProgram userProgram = CurrentUserProgram;
            if (userProgram == null)
            {
                return;
            }

            // The edit modus cleans up on leaving (a palette entry's hidden preview, a parameter
            // editor's undo record), so it goes back to idle before the canvas is stored.
            ProgrammingCanvasModus programmingCanvasModus;
            if (AppManager.UIMainModus.IsInProgrammingCanvasMode(out programmingCanvasModus) && !programmingCanvasModus.IsIdle)
            {
                programmingCanvasModus.EditModus.ReplaceTopModus(new IdleEditModus());
            }

            if (currentProgramLoadFailed)
            {
                logger.Warn("User program '" + userProgram.Name + "' failed to load; its file is left as it is");
            }
            else
            {
                try
                {
                    userProgram.Bytes = AppManager.Instance.PersistenceManager.SaveAsEV3A();
                    if (userProgram.IsDirty())
                    {
                        SaveUserProgram(userProgram);
                    }
                }
                catch (Exception e)
                {
                    logger.Error("Saving user program '" + userProgram.Name + "' failed", e);
                }
            }

            AppManager.Instance.InstructionManager.ClearProgrammingCanvas();
            ActionManager.Instance.Clear();
            CurrentUserProgram = null;
            currentProgramLoadFailed = false;
        }

        #endregion

        #region Private helpers

        private Dictionary<string, UserProgram> Programs
        {
            get
            {
                if (userPrograms == null)
                {
                    ListProgramsOnDisk();
                }
                return userPrograms;
            }
        }

        /// <summary>
        /// Lists every .ev3a file of the programs folder.
        /// </summary>
        private void ListProgramsOnDisk()
        {
            userPrograms = new Dictionary<string, UserProgram>();
            string programsDir = Path.GetDirectoryName(PathForProgramName(NEW_PROGRAM_NAME));
            if (!Directory.Exists(programsDir))
            {
                return;
            }

            foreach (string path in Directory.GetFiles(programsDir, "*" + EXTENSION_EV3A))
            {
                // GetFiles also matches longer extensions that start with the pattern's.
                if (!path.EndsWith(EXTENSION_EV3A, StringComparison.Ordinal))
                {
                    continue;
                }
                string name = Path.GetFileNameWithoutExtension(path);
                userPrograms[name] = new UserProgram(name);
            }
            logger.Debug("Found " + userPrograms.Count + " user programs in " + programsDir);
        }

        private void AddToList(UserProgram userProgram, bool updatePages)
        {
            Programs[userProgram.Name] = userProgram;
            if (onProgramAdded != null)
            {
                onProgramAdded(userProgram, updatePages);
            }
        }

        private bool IsProgramNameTaken(string name)
        {
            return Programs.ContainsKey(name)
                || File.Exists(PathForProgramName(name))
                || (CurrentUserProgram != null && CurrentUserProgram.Name == name);
        }

        /// <summary>
        /// The name itself if it is free; else its base (without a " n" suffix) with the lowest
        /// free suffix, e.g. "Robot", "Robot 1", "Robot 2".
        /// </summary>
        private string FreeProgramName(string name)
        {
            if (!IsProgramNameTaken(name))
            {
                return name;
            }

            string baseName = Regex.Replace(name, @"\s\d+$", string.Empty);
            string candidate = baseName;
            for (int i = 1; IsProgramNameTaken(candidate); i++)
            {
                candidate = baseName + " " + i;
            }
            return candidate;
        }

        /// <summary>
        /// The name with each character the name rules refuse replaced by '_'; an empty name
        /// becomes NEW_PROGRAM_NAME.
        /// </summary>
        private static string ValidProgramName(string name)
        {
            string valid = string.IsNullOrEmpty(name)
                ? string.Empty
                : Regex.Replace(name, REGEX_PROGRAMNAME_ILLEGAL_CHARS, "_").Trim();
            return valid.Length > 0 ? valid : NEW_PROGRAM_NAME;
        }

        /// <summary>
        /// Content of a new program: a Start block at the canvas origin, default view.
        /// </summary>
        private static Program NewProgram()
        {
            Sequence startSequence = Sequence.Create(Guid.NewGuid().ToString(), 0, 0).value;
            startSequence.steps.Add(new StepWithID(new StartStep(), Guid.NewGuid().ToString()));
            Persistence.Scope rootScope = new Persistence.Scope();
            rootScope.sequences.Add(startSequence);
            return new Program(rootScope, ViewState.Default);
        }

        /// <summary>
        /// Clears the undo history and takes the canvas as it is now as the undo baseline.
        /// </summary>
        private void ResetUndoHistory()
        {
            ActionManager.Instance.Clear();
            try
            {
                AppManager.Instance.PersistenceManager.UpdateSavedReference();
            }
            catch (Exception e)
            {
                logger.Error("Cannot take the undo baseline of '" + CurrentUserProgram.Name + "'", e);
            }
        }

        #endregion
    }
}
