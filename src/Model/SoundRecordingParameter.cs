/*
 * A parameter for a recorded sound; it starts as an empty recording named "My Sound" and is edited
 * through a sound-recording adorner definition.
 */
using BlockDefs;

namespace Model
{
	public class SoundRecordingParameter : Parameter
	{
		public SoundRecordingParameter(IParameterDefinition definition, Instruction instruction)
			: base(definition, instruction)
		{
			AdornerType = AdornerType.List;
			// The default and the starting value both hold zero bytes of audio.
			RawValue = DefaultRawValue = new SoundRecordValue("My Sound", new byte[0]);
	
			AdornerTypeDefinition = new AdornerTypeDefinition(AdornerType.SoundRecording, null, AdornerSpawnDirection.Right, Definition.DisplayName(BuildConfigurationManager.Instance.LocalizationHelper),
				float.MinValue, float.MaxValue);
		}

		public SoundRecordValue[] AllowedValues { get; private set; }

		public AdornerTypeDefinition AdornerTypeDefinition { get; private set; }
	}
}
