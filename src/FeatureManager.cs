using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using BlockDefs;
using LEGO.WelraLor.Logger;
using UI;
using UI.Android;
using UnityEngine;

public class FeatureManager : Managers.Manager
{
    private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    public enum Feature
    {
        FRAMECOUNTER,

        TESTPROGRAMS,
        INAPPLOGGING,

        /**
	     * View all the boundaries of all the blocks and the container right away when
	     * the application opens.
	     */
        DEBUG_MODEL,

        /**
	     * Show the boundary of the canvas that contains the blocks when in developer
	     * mode.
	     */
        DEBUG_CANVAS_BOUNDS,

        /**
	     * Show the boundary of the blocks when in developer mode.
	     */
        DEBUG_BLOCKS_BOUNDS,

        /**
	     * Displays the log items coming from the device polling. 
	     */
        DEBUG_LOG_DEVICEPOLLER,

        /**
	     * Adds a trigger to simulate a bluetooth error
	     */
        BLUETOOTH_ERRORTRIGGER,

        /**
         * When dragging blocks, only canvases masking the canvas blocks are dragged in are rendered 
         * all are normally always rendered
         */
        ONLY_MASK_CANVASES_ON_DRAG,

        /**
         * Writes log to a file
         */
        LOGTOFILE
    }

    public delegate void OnFeatureEnabled(Feature feature, bool enabledForActiveMode);

    public enum Mode
    {
        NONE,

        /*
		 * Developer gets all functionality
		 */
        DEVELOPER,

        /*
		 * Daily build should be used on a daily basis by the development team. Bugs should not be in
		 * this build. This will typically have all functionality except for controversial stuff like Mac/iPad support.
		 */
        DAILY,

        /*
		 * The Demo release can be used all over while the developers are working on the next iteration. This should be
		 * a stable version of the software that is ready to be tested and shown off.
		 */
        DEMO,

        /**
		 * The Production release is the release that is used on an everyday basis by the intended target group. This version
		 * will go through a very thorough testing process and is expected to contain as few bugs as possible.
		 */
        PRODUCTION
    }

    public static readonly string ModeResourceName = "BuildType";
    private static readonly string featurePrefsKeyPrefix = "feature.";

    private CachingPlayerPrefs prefs;
    private OnFeatureEnabled rm;

    private Dictionary<Mode, IBlockDefinition[]> unsupportedBlocks = new Dictionary<Mode, IBlockDefinition[]>();
    private IBlockModeDefinition[] unsupportedBlockModeDefinition = new IBlockModeDefinition[0];

    private static Mode activeMode = FeatureManager.Mode.NONE;

    private Dictionary<Feature, string> ActiveModeFeatureKeys = new Dictionary<Feature, string>();

    private void Awake()
    {
        // All modes share one empty array, so every block is currently enabled in every mode.
        unsupportedBlocks[Mode.DEVELOPER] = new IBlockDefinition[0];
        unsupportedBlocks[Mode.DAILY] = unsupportedBlocks[Mode.DEVELOPER];
        unsupportedBlocks[Mode.DEMO] = unsupportedBlocks[Mode.DAILY];
        unsupportedBlocks[Mode.PRODUCTION] = unsupportedBlocks[Mode.DEMO];

        prefs = new CachingPlayerPrefs();
    }

    public override void Initialize()
    {
        Reset();

        Enable(Feature.FRAMECOUNTER, Mode.DAILY);
        Enable(Feature.DEBUG_MODEL, Mode.DEVELOPER);
        Enable(Feature.LOGTOFILE, Mode.DEVELOPER);
    }

    /// <summary>
    /// Synchronized accessors lock while adding or removing handlers. Raising the event in Enable
    /// is not locked.
    /// </summary>
    public event OnFeatureEnabled onFeatureEnabled
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { rm += value; }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { rm -= value; }
    }


    /// <param name="blockDefinition"></param>
    /// <returns>true if the block should not be shown</returns>
    public bool BlockDisabled(IBlockDefinition blockDefinition)
    {
        return unsupportedBlocks[ActiveMode()].Contains(blockDefinition);
    }

    public bool BlockModeDisabled(IBlockModeDefinition blockModeDefinition)
    {
        return unsupportedBlockModeDefinition.Contains(blockModeDefinition);
    }

    public bool FeatureIsEnabled(Feature feature)
    {
        return prefs.GetInt(FeatureKey(feature, ActiveMode()), 0) > 0;
    }

    /// <summary>
    /// The mode is read from the "BuildType" text resource once and then cached for the whole
    /// process. A missing or unparsable value falls back to DEVELOPER. Enum.Parse is case-sensitive
    /// here.
    /// </summary>
    public static Mode ActiveMode()
    {
        if (activeMode == FeatureManager.Mode.NONE)
        {
            //Determine what the active mode is
            TextAsset mode = (TextAsset) Resources.Load(ModeResourceName, typeof (TextAsset));
            if (mode == null)
            {
                activeMode = FeatureManager.Mode.DEVELOPER; // Default fallback to most features being available/enabled
            }
            else
            {
                try
                {
                    activeMode = (Mode) Enum.Parse(typeof (Mode), mode.text);
                }
                catch (ArgumentException e)
                {
                    logger.Error(
                        "Unable to parse " + mode.text + " into Mode enum. Will assume mode " + Mode.DEVELOPER, e);
                    activeMode = Mode.DEVELOPER;
                }
            }
        }

        return activeMode;
    }

    /// <summary>
    /// Key format is "feature.&lt;Feature&gt;.&lt;Mode&gt;", for example
    /// "feature.FRAMECOUNTER.DAILY". Only keys for the active mode are cached.
    /// </summary>
    private string FeatureKey(Feature feature, Mode mode)
    {
        if (mode == ActiveMode() && ActiveModeFeatureKeys.ContainsKey(feature))
        {
            return ActiveModeFeatureKeys[feature];
        }
        if (mode == ActiveMode())
        {
            ActiveModeFeatureKeys[feature] = featurePrefsKeyPrefix + feature + "." + mode;
        }
        return featurePrefsKeyPrefix + feature + "." + mode;
    }

    /// <summary>
    /// Enables the specified feature. Note that if a mode is specified, all prior modes are also enabled, e.g. enabling 
    /// INAPPLOGGING for mode DAILY will also enable it for DEVELOPER
    /// </summary>
    /// <param name="feature"></param>
    /// <param name="mode"></param>
    public void Enable(Feature feature, Mode mode)
    {
        ResetKey(feature);
        // The loop runs from the given mode down to 1 and never reaches NONE (0). Example: DAILY
        // (2) sets the keys for DAILY and DEVELOPER. Enabling with NONE sets nothing, but ResetKey
        // has already cleared the feature.
        for (int i = (int) mode; i > 0; i--)
        {
            string key = FeatureKey(feature, (Mode) i);
            prefs.SetInt(key, 1);
        }
        if (rm != null)
            rm(feature, FeatureIsEnabled(feature));
    }

    /// <summary>
    /// Clears every feature in every mode, including NONE, so each start begins from only the
    /// defaults enabled in Initialize.
    /// </summary>
    private void Reset()
    {
        foreach (Feature feature in Enum.GetValues(typeof (Feature)))
        {
            foreach (Mode mode in Enum.GetValues(typeof (Mode)))
            {
                prefs.DeleteKey(FeatureKey(feature, mode));
            }
        }
    }

    private void ResetKey(Feature feature)
    {
        foreach (Mode mode in Enum.GetValues(typeof (Mode)))
        {
            //Dont try to delete non existing keys
            string key = FeatureKey(feature, mode);
            if (prefs.HasKey(key))
                prefs.DeleteKey(key);
        }
    }
}
