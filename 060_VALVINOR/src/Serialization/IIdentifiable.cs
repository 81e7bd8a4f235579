/*
 * The generic form hides GetIdentifier with new so that it returns a typed identifier.
 */
namespace VALVINOR.Serialization
{
	public interface IIdentifiable
	{
		ISerializableIdentifier GetIdentifier();
	}

	public interface IIdentifiable<out T> : IIdentifiable
	{
		new ISerializableIdentifier<T> GetIdentifier();
	}
}
