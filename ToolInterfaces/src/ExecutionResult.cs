namespace ToolInterfaces
{
	/// <summary>
	/// le résultat d'exécution d'un outil
	/// </summary>
	public enum ExecutionResult
	{
		/// <summary>
		/// soit l’exécution a réussi
		/// </summary>
		Successfull = 0,
		/// <summary>
		/// soit elle a été arrêtée avant terme (par l'utilisateur)
		/// </summary>
		Cancelled = 1,
		/// <summary>
		/// soit elle a échouée pour une raison ou pour une autre (affichée par l’outil lui-même)
		/// </summary>
		Failed = 2
	}
    public enum InitResult 
    {
        Continue, Stop, Abort, Schedule
    }
}
