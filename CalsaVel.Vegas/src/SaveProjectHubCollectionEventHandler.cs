namespace CalsaVel.Vegas
{
	/// <summary>
	/// Handler for project save hub events.
	/// </summary>
	public delegate void SaveProjectHubCollectionEventHandler(object sender, SaveProjectEventArgs args);
}
