/*
 * Asks the native side, over the preview port, for OpenGL information. It resolves the logger and
 * communication container from the running application, sends a CheckOpenGlInfo command with a
 * 60000 timeout, logs the raw reply and deserializes it. Any exception in the send or parse is
 * logged and yields null, so callers must handle a null result.
 */
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.CppDto.System;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace SelneTro.OperationFlow.AppStart
{
    public class SystemController
    {
        /// <summary>
        /// 检测系统OpenGl版本
        /// </summary>
        /// <returns></returns>
        public CheckOpenGlInfoResp CheckOpenGlVersion()
        {
            ILog logger = ApplicationServiceExtensions.GetService<ILog>(Application.Current);
            try
            {
                IPCContainer pcContainer = ApplicationServiceExtensions.GetService<IPCContainer>(Application.Current);
                var command =pcContainer.BuildCommand(MovieCommand.CheckOpenGlInfo,null,false);
                var ret= pcContainer.Send(EPort.ppPreviewPort,command,60000);
                logger.Log(LogType.Info, "check opengl version result:"+ret);
                return JsonConvert.DeserializeObject<CheckOpenGlInfoResp>(ret);
            }
            catch(Exception ex)
            {
                logger.Log(LogType.Error, "check opengl version error.",ex);
                return null;
            }
        }
    }
}
