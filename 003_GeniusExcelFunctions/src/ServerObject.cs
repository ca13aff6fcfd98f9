using Dortedex.Genius.GeniusExcel;
using GeniusExcel.Core.BusinessObjects;

namespace GeniusExcel.Functions
{
    /// <summary>
    /// This class is a wrapper of the genius excel server object. It is used to call operations via Sopa, so it contains the 
    /// executer object that call the methods.
    /// </summary>
    public class ServerObject
    {
        /// <summary>
        /// The service manager of the server see more in Core server objects
        /// </summary>
        private ServiceManager serviceManager;

        public ServerObject(Server server)
        {
            serviceManager = new ServiceManager(server);
        }

        /// <summary>
        /// Called to execute a operation. It is wrapping the executer object, checks if the session is valid and does reset the sessionId if 
        /// it is invalid. When a bad session is passed, then the exception is thrown on to the executer for the excel cell.
        /// </summary>
        /// <param name="operationId"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public object Execute(string operationId, object[] parameters)
        {
            FunctionExecutor exec = new FunctionExecutor();
            
            try
            {
                // A failure here is retried at most once, either with a new session or on another
                // server.
                return exec.Execute(serviceManager.ExcelServiceUrl, serviceManager.SessionID, operationId, parameters);
            }
            catch (InvalidSessionException)
            {
                // Renews the session only once; if the retry fails again, the exception goes up to
                // Executor.
                serviceManager.RefreshSessionId();
                return exec.Execute(serviceManager.ExcelServiceUrl, serviceManager.SessionID, operationId, parameters);
            }
            catch (BadServerException ex)
            {
                // Failover is attempted once per call; if that server also fails, its
                // BadServerException is not caught here.
                bool changeServer = serviceManager.ChangeServer();
                
                if (changeServer)
                {               
                    return exec.Execute(serviceManager.ExcelServiceUrl, serviceManager.SessionID, operationId, parameters);
                }
                else
                {
                    // With no server to switch to, the underlying WebException is passed on
                    // instead of the wrapper.
                    throw ex.InnerException;
                }
            }
        }
    }
}
