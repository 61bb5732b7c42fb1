/*
 * Identifies the running platform and device. ActiveDeviceModel reads SystemInfo.deviceModel,
 * looks it up in a string-to-int table, and turns the int into a DeviceModel. ActiveDeviceFamily
 * then groups that model into a DeviceFamily. Any model string missing from the table gives
 * Unknown at both levels. The table is built on the first lookup and kept in a static field for
 * later calls.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class PlatformHelper
{
    /// <summary>
    /// Keys are exact device model strings, and each value selects one case of the switch in
    /// ActiveDeviceModel.
    /// </summary>
    private static Dictionary<string, int> deviceModelLookup;

    /// <summary>
    /// The result is true only when Application.platform equals RuntimePlatform.Android.
    /// </summary>
    public static bool isAndroidPlatform()
    {
        var platform = Application.platform;
        return platform != RuntimePlatform.OSXPlayer
            && platform != RuntimePlatform.OSXEditor
            && platform != RuntimePlatform.WindowsPlayer
            && platform != RuntimePlatform.WindowsEditor
            && platform == RuntimePlatform.Android;
    }

    /// <summary>
    /// ActiveDeviceModel returns these members by name in its switch, so the table's integers do
    /// not depend on member order.
    /// </summary>
    public enum DeviceModel
    {
        Samsung_GalaxyTab3_Lite_7,
        Samsung_GalaxyTab3_7,
        Samsung_GalaxyTab3_8,
        Samsung_GalaxyTab3_10_1,
        Samsung_GalaxyTab4_7,
        Samsung_GalaxyTab4_8,
        Samsung_GalaxyTab4_10_1,
        Samsung_GalaxyTabS_8_4,
        Samsung_GalaxyTabS_10_5,
        Unknown
    }

    /// <summary>
    /// Unknown covers DeviceModel.Unknown and any model outside the three groups.
    /// </summary>
    public enum DeviceFamily
    {
        Samsung_GalaxyTab3,
        Samsung_GalaxyTab4,
        Samsung_GalaxyTabS,
        Unknown
    }

    public static DeviceModel ActiveDeviceModel()
    {
        var model = SystemInfo.deviceModel;
        // A null model string skips the lookup and returns DeviceModel.Unknown.
        if (model != null)
        {
            if (deviceModelLookup == null)
            {
                // The capacity of 25 matches the 25 entries below; adding more keys only makes the
                // dictionary grow. Keys use the default ordinal comparer, so matching is exact and
                // case-sensitive.
                deviceModelLookup = new Dictionary<string, int>(25)
                {
                    {
                        "samsung SM-T110",
                        0
                    },
                    {
                        "samsung SM-T111",
                        0
                    },
                    {
                        "samsung SM-T210",
                        1
                    },
                    {
                        "samsung SM-T211",
                        1
                    },
                    {
                        "samsung SM-T217A",
                        1
                    },
                    {
                        "samsung SM-T310",
                        2
                    },
                    {
                        "samsung SM-T311",
                        2
                    },
                    {
                        "samsung SM-T315",
                        2
                    },
                    {
                        "samsung GT-P5200",
                        3
                    },
                    {
                        "samsung GT-P5210",
                        3
                    },
                    {
                        "samsung GT-P5220",
                        3
                    },
                    {
                        "samsung SM-T230",
                        4
                    },
                    {
                        "samsung SM-T231",
                        4
                    },
                    {
                        "samsung SM-T235",
                        4
                    },
                    {
                        "samsung SM-T330",
                        5
                    },
                    {
                        "samsung SM-T331",
                        5
                    },
                    {
                        "samsung SM-T335",
                        5
                    },
                    {
                        "samsung SM-T530",
                        6
                    },
                    {
                        "samsung SM-T531",
                        6
                    },
                    {
                        "samsung SM-T535",
                        6
                    },
                    {
                        "samsung SM-T700",
                        7
                    },
                    {
                        "samsung SM-T705",
                        7
                    },
                    {
                        "samsung SM-T800",
                        8
                    },
                    {
                        "samsung SM-T805",
                        8
                    },
                    {
                        "samsung SM-T807T",
                        8
                    }
                };
            }

            int value;
            if (deviceModelLookup.TryGetValue(model, out value))
            {
                // Values 0 to 8 map in order to the first nine DeviceModel members; for example, a
                // key stored with 2 returns the third member. Any other value falls through to
                // Unknown.
                switch (value)
                {
                    case 0:
                        return DeviceModel.Samsung_GalaxyTab3_Lite_7;
                    case 1:
                        return DeviceModel.Samsung_GalaxyTab3_7;
                    case 2:
                        return DeviceModel.Samsung_GalaxyTab3_8;
                    case 3:
                        return DeviceModel.Samsung_GalaxyTab3_10_1;
                    case 4:
                        return DeviceModel.Samsung_GalaxyTab4_7;
                    case 5:
                        return DeviceModel.Samsung_GalaxyTab4_8;
                    case 6:
                        return DeviceModel.Samsung_GalaxyTab4_10_1;
                    case 7:
                        return DeviceModel.Samsung_GalaxyTabS_8_4;
                    case 8:
                        return DeviceModel.Samsung_GalaxyTabS_10_5;
                }
            }
        }
        return DeviceModel.Unknown;
    }

    public static DeviceFamily ActiveDeviceFamily()
    {
        DeviceModel deviceModel = ActiveDeviceModel();
        // Each case group lists the models of one family. For example, a key stored with 5 gives
        // the sixth model, which belongs to the second family.
        switch (deviceModel)
        {
            case DeviceModel.Samsung_GalaxyTab3_Lite_7:
            case DeviceModel.Samsung_GalaxyTab3_7:
            case DeviceModel.Samsung_GalaxyTab3_8:
            case DeviceModel.Samsung_GalaxyTab3_10_1:
                return DeviceFamily.Samsung_GalaxyTab3;
            case DeviceModel.Samsung_GalaxyTab4_7:
            case DeviceModel.Samsung_GalaxyTab4_8:
            case DeviceModel.Samsung_GalaxyTab4_10_1:
                return DeviceFamily.Samsung_GalaxyTab4;
            case DeviceModel.Samsung_GalaxyTabS_8_4:
            case DeviceModel.Samsung_GalaxyTabS_10_5:
                return DeviceFamily.Samsung_GalaxyTabS;
        }

        return DeviceFamily.Unknown;
    }
}
