using System.Windows.Forms;
using Parameters;
using LogManager;

namespace ToolInterfaces
{
    /// <summary>
    /// Interface de communication que chaque outil doit garantir.
    /// </summary>
    public interface ITool
    {

        #region Propriétés
        IProcessContext RunAfter { get; }
        #endregion

        #region Méthodes
        /// <summary>
        /// Permet de spécifier au workbench dans quel noeud l'outil peut être exécuté. 
        /// La valeur retournée doit être le nom du noeud dans lequel il peut être excécuté.
        /// </summary>
        string[] Init(IWorkspace wrk, ILogbookWriter log);

        /// <summary>
        /// Insère uin DataPacket contenant les informations relatives à un Item en particulier
        /// </summary>
        void BuildDataPacket(DataPacket pkt, DataObject o);

        /// <summary>
        /// Ajoute les informations nécessaire pour effectuer les opérations de dépôt et de collage.
        /// </summary>
        void FillDataObject(DataObject obj, DataPacket Item);

        /// <summary>
        /// Effectue les vérifications relatives au contexte dans lequel l'action est exécutée. D'ou le paramètre Context.
        /// </summary>
        InitResult InitializeAction(IProcessContext Context);

        /// <summary>
        /// Effectue l'action qui correspnd à un appel de service par l'utilisateur
        /// </summary>
        ExecutionResult PerformAction(IProcessContext Context);


        IParameter[] GetConfigSet();


        #endregion

    }
}
