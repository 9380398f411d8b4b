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
        /// <summary>
        /// soit en lecture seule (on ne peut qu'en démarrer une nouvelle)
        /// </summary>
        Readonly = 2,
        /// <summary>
        /// soit affichée en différence avec une référence (on ne peut rien restaurer)
        /// </summary>
        BASELINE_WITH_DIFF = 3,
	}
}
