namespace ToolInterfaces
{
	/// <summary>
	/// type d'actions dans la ligne de base
	/// </summary>
	public enum BaselineEventType
	{
			AddChild = 0,
		DeleteChild = 2,
		UndeleteChild = 3,
		Edit = 1,
		Open = 4,
		Save = 5,
		Close = 6,
		ChangeReference = 7,
	
	}

	/// <summary>
	/// état de la ligne de base
	/// </summary>
	public enum BaselineState
	{
		/// <summary>
		/// soit ouvert
		/// </summary>
		Open = 0,
        /// <summary>
        /// soit fermé
        /// </summary>
        Closed = 1,
	}
}
