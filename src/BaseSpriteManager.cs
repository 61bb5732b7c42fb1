/*
 * Builds a name-keyed lookup from the sprites list the first time Initialize runs, then answers
 * existence checks and lookups by trying the name with resolution suffixes appended in a fixed
 * order. Initialize must run before Exists or FindSpriteByName, because both read the dictionary
 * without a null check; IsReady reports whether it has run.
 */
using System.Collections.Generic;
using System.Reflection;
using LEGO.WelraLor.Logger;
using UnityEngine;

public abstract class BaseSpriteManager : Managers.Manager
{
    private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    public List<Sprite> sprites = new List<Sprite>();
    private Dictionary<string, Sprite> SpriteDictionary { get; set; }
    public bool IsReady { get { return SpriteDictionary != null; } }

    public override void Initialize()
    {
        // Repeat calls keep the first dictionary, so sprites added to the list afterwards are not
        // indexed.
        if (SpriteDictionary == null)
        {
            SpriteDictionary = new Dictionary<string, Sprite>(sprites.Count);
            for (int i = 0; i < sprites.Count; i++)
            {
                if (sprites[i] != null)
                {
                    // On a duplicate name the first sprite in list order is kept and later ones
                    // are only logged; null entries are skipped.
                    if (!SpriteDictionary.ContainsKey(sprites[i].name))
                    {
                        SpriteDictionary.Add(sprites[i].name, sprites[i]);
                    }
                    else
                    {
                        logger.Error("Sprite repository doesn't support two sprites with the same name: Double sprite: " + sprites[i].name);
                    }
                }
            }
        }
    }

    public bool Exists(string spriteName, string extension = "")
    {
        string sf = string.Empty;
        if (string.IsNullOrEmpty(extension))
        {
            sf = use4x;
        }
        else
        {
            sf = extension;
        }

        // use1x is a marker meaning no suffix, so the bare name is checked. Example:
        // Exists("icon") checks "icon_2x@2x" and then "icon@2x"; unlike FindSpriteByName, the bare
        // name is only tried when use1x is passed.
        if (sf.Equals(use1x)) sf = string.Empty;

        bool exists = SpriteDictionary.ContainsKey(spriteName + sf);
        if (!exists && !sf.Equals(use2x)) exists = SpriteDictionary.ContainsKey(spriteName + use2x);
        return exists;
    }

    public static string use1x
    {
        get { return "&^*%#"; }
    }

    public static string use2x
    {
        get { return "@2x"; }
    }

    public static string use4x
    {
        get { return "_2x@2x"; }
    }

    protected Sprite FindSpriteByName(string spriteName, string extension = "")
    {
        string sf = string.Empty;
        if (string.IsNullOrEmpty(extension))
        {
            sf = use2x;
        }
        else
        {
            sf = extension;
        }

        if (sf.Equals(use1x)) sf = string.Empty;

        // The use4x variant is tried first whatever extension was asked for. Example with use1x:
        // "btn_2x@2x", then "btn", then "btn@2x", then "btn" again, else null, with a warning
        // after each miss past the second lookup.
        if (SpriteDictionary.ContainsKey(spriteName + use4x))
        {
            return SpriteDictionary[spriteName + use4x];
        }
        else if (SpriteDictionary.ContainsKey(spriteName + sf))
        {
            return SpriteDictionary[spriteName + sf];
        }
        else
        {
            logger.Warn("SpriteRepo.FindSpriteByName: Didn't find sprite with name: " + spriteName + sf);
            if (!sf.Equals(use2x))
            {
                if (SpriteDictionary.ContainsKey(spriteName + use2x))
                {
                    return SpriteDictionary[spriteName + use2x];
                }
                else
                {
                    logger.Warn("SpriteRepo.FindSpriteByName: Didn't find sprite with name: " + spriteName + use2x);
                }
            }
            if (SpriteDictionary.ContainsKey(spriteName))
            {
                return SpriteDictionary[spriteName];
            }
            else
            {
                logger.Warn("SpriteRepo.FindSpriteByName: Didn't find sprite with name: " + spriteName);
                return null;
            }
        }
    }
}
