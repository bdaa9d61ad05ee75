/*
 * Asks the native bridge, through an API path, whether the OpenGL version check passes. It returns
 * false when the response is missing, unsuccessful or carries a payload of another type.
 */
using SelneTro.Bll.Services;
using SelneTro.Bridge;
using SelneTro.Common;
using SelneTro.Models.CppDto;
using SelneTro.Models.CppDto.System;
using SelneTro.UICommon;
using System.Windows;

namespace WelteTra.Services
{
    public class SystemService
    {
        public static bool CheckOpenGlVersion()
        {

            RequestEntity request = new RequestEntity();
            request.Path = "AppStart.CheckOpenGLVersion";
            ResponseEntity response = Entry.Instance.CallApi(request);
            if (response != null && response.IsSuccess())
            {
                CheckOpenGlInfoResp info = response.Data as CheckOpenGlInfoResp;
                if (info != null)
                {
                    // The result is the State flag the bridge reports for the OpenGL version.
                    return info.OpenGlVersionInfo.State;
                }
            }
            return false;
        }


    }
}
