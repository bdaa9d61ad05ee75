/*
 * Offers a parameterless constructor and a Repair method over a list of clip contents whose body
 * performs no work on them.
 */
using SelneTro.Models.JsonModels;
using System.Collections.Generic;

namespace SelneTro.StorageService.Services.ResourceRepair.VersionCompatibility
{
    /// <summary>
    /// 大版本兼容问题
    /// </summary>
    class VersionCompatibilityRepair
    {
        public VersionCompatibilityRepair()
        {
           
        }

        public void Repair(List<AddClipContent> clipContents)
        {
            
        }
       
    }
}
