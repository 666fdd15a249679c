/// <summary>
/// Voice categories numbered from 1: Story, Battle and Etc.
/// </summary>
public enum UnitVoiceType
{
	Story = 1,
	Battle,
	Etc
}
