/*
 * Starts a multimedia server from app-config settings by setting the authorized user and maximum
 * user ID length, then creating the server on the configured port with a default verifier. It logs
 * each user connecting or disconnecting to the console. Any startup failure prints only the
 * exception message.
 */
using SOLTADEX;
using SOLTADEX.Server;
using System;
using System.Configuration;

namespace SOLTADEX.Server.NetCore
{
    class Program
    {
        private static IMultimediaServer MultimediaServer;

        static void Main(string[] args)
        {
            try
            {
                //根据配置文件进行初始化
                GlobalUtil.SetAuthorizedUser(ConfigurationManager.AppSettings["AuthorizedUser"], ConfigurationManager.AppSettings["AuthorizedPassword"]);
                // Byte.Parse throws if the setting is missing, not numeric, or above 255, so the
                // server is never created.
                GlobalUtil.SetMaxLengthOfUserID(Byte.Parse(ConfigurationManager.AppSettings["MaxLengthOfUserID"]));
                DefaultUserVerifier verifier = new DefaultUserVerifier();
                // Boolean.Parse accepts only "true" or "false", ignoring case.
                MultimediaServer = MultimediaServerFactory.CreateMultimediaServer(int.Parse(ConfigurationManager.AppSettings["Port"]), verifier, Boolean.Parse(ConfigurationManager.AppSettings["SecurityLogEnabled"]), null);
                MultimediaServer.UserConnected += new ESBasic.CbGeneric<string>(multimediaServer_UserConnected);
                MultimediaServer.UserDisconnected += new ESBasic.CbGeneric<string>(multimediaServer_UserDisconnected);

                Console.WriteLine("SOLTADEX_Server已启动成功！");
            }
            catch (Exception error)
            {
                Console.WriteLine(error.Message);
            }
        }

        static void multimediaServer_UserDisconnected(string userID)
        {
            Console.WriteLine(string.Format("{0} 下线", userID));
        }

        static void multimediaServer_UserConnected(string userID)
        {
            Console.WriteLine(string.Format("{0} 上线", userID));
        }
    }
}
