/*
 * The generic form hides ToObject with new, returning T instead of object.
 */
namespace VALVINOR.Serialization
{
	public interface ISerializableIdentifier
	{
		object ToObject();
	}

	public interface ISerializableIdentifier<out T> : ISerializableIdentifier
	{
		new T ToObject();
	}
}
