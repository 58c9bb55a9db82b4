/*
 * Enums for item operation state and item type; each trailing Max equals the count of members
 * before it.
 */
namespace com.priroza.udpconfigc
{
    public enum ConfigItemOperationState
	{
		Neutral,
		Idle,
		Starting,
		Operational,
		Failure,

		Max
	}

	public enum ConfigItemType
	{
		Root,
		Host,
		NetworkSettings,
		SystemManagement,
		CallRecording,

		Max
	}
}
