/*
 * Lists the play modes that tone, note and sound-file steps accept.
 */
namespace EV3Programs.Representation {
    public enum SoundPlayMode {
        WaitForCompletion,
        Once,
        Repeat,
    }
}
