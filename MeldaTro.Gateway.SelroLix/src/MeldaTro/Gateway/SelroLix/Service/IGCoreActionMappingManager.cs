/*
 * Loads action mapping configuration and maps an event group to an array of action strings.
 */
using MeldaTro.Gateway.SelroLix.ActionMapping.Models;
using Group = Alvezo.Metadata.DataNode.Group;

namespace MeldaTro.Gateway.SelroLix.Service;

public interface IGCoreActionMappingManager
{
    Task<string[]> MapToSelroLixActionStringsAsync(Group @event);
    void LoadConfig(SelroLixActionMappingConfigurationRoot config);
}
