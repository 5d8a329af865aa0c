/// <summary>
/// An entry of a server collection; id is the entry's object id, set after the body is read.
/// </summary>
[System.Serializable]
public class CollectionEntry
{
	public string id;
}
