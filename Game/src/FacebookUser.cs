/// <summary>
/// Plain record of one Facebook user filled by FacebookLoader; ToString prints every field except
/// HasPlayed.
/// </summary>
public class FacebookUser
{
	public string Id;
	public string FirstName;
	public string LastName;
	public string FullName;
	public string PictureUrl;
	public bool HasPlayed;
	public override string ToString()
	{
		return string.Format("[FacebookUser: Id={0}, FirstName={1}, LastName={2}, FullName={3}, PictureUrl={4}]", Id, FirstName, LastName, FullName, PictureUrl);
	}
}
