/*
 * Queries registration state through the bridge and returns the response data as a
 * RegisterResponseEntity, or null when the response is null or holds another type.
 */
using SelneTro.Bridge;
using SelneTro.Models.OperationFlow;

namespace SelneTro.TemplateModulePT.Service.Register.Impl
{
    public class RegisterServerImpl : IRegisterServer
    {
        RegisterResponseEntity IRegisterServer.GetRegisterInfo()
        {
            return Entry.Instance.CallApi(new RequestEntity { Path = "Register.IsRegister" })?.Data
                as RegisterResponseEntity;
        }
    }
}
