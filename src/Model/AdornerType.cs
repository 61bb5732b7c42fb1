/*
 * Lists the adorner kinds that parameters, menu lists and brick lists report; Unknown is listed
 * first, so it is the default value.
 */
namespace Model
{
	public enum AdornerType
	{
		Unknown,
		DialPad,
		Slider,
		DialPadPositive,
		PortInput,
        PortDualInput,
        PortOutput,
		PortDualOutput,
		List,
		ListMultiSelect,
		ImageGrid,
		BrickDisplayX,
		BrickDisplayY,
        Text,
        SoundRecording,
        Piano,

        ConnectHelp,
        ShareHelp,
	}
}
