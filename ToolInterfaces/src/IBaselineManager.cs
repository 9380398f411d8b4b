namespace ToolInterfaces
{
	/// <summary>
	/// Summary description for IBaselineManager.
	/// </summary>
	public interface IBaselineManager
	{
        /// <summary>
        /// ligne de base courante
        /// </summary>
        IBaseline Baseline { get; }
        /// <summary>
		/// swicther sur un item (ligne de base)
		/// </summary>
        bool SwitchToBaseline(string BaselineName);
        /// <summary>
		/// revenir à la situation courante
		/// </summary>
        bool SwitchToCurrentBaseline();
        
    }
}
