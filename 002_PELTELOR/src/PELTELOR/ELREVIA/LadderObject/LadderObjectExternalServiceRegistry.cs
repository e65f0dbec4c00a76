/*
 * Stores an externally supplied service object in the matching static slot on LadderServices. The
 * slot is chosen by which of three interfaces the object implements.
 */
using PELTELOR.ELREVIA.LadderObject.LanguageModel;
using PELTELOR.ElreVia.Core.Components;
using System;

namespace PELTELOR.ELREVIA.LadderObject
{
    [TypeGuid("{D1BBEF9F-A7A3-46FF-A827-9F2A28DB31E9}")]
    [SystemInterface("ILadderObjectExternalServiceRegistry")]
    public sealed class LadderObjectExternalServiceRegistry: ILadderObjectExternalServiceRegistry
    {
        public void RegisterExternalService(object service)
        {
            // The checks run in order, so an object implementing several of these interfaces fills
            // only the first matching slot. Any other non-null object throws
            // InvalidOperationException.
            if(service is ISymbolInformationService service1)
                LadderServices.SymbolInformation = service1;
            else
            if(service is IBreakpointInformationService service2)
                LadderServices.BreakpointInformation = service2;
            else
            if(service is ILanguageModelBuilderFactory service3)
                LadderServices.LanguageModelBuilderFactory = service3;
            else
                throw new InvalidOperationException($"Unknown external service of type {service.GetType().AssemblyQualifiedName}");
        }
    }
}
