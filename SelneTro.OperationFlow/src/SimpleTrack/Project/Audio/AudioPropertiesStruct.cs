/*
 * Holds an audio item's gain together with its fade-in and fade-out values as one value.
 */
using SelneTro.Bll.Services;
using SelneTro.Infrastructure;
using SelneTro.Models;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    /// <summary>
    /// 音频基础属性
    /// </summary>
    internal struct AudioPropertiesStruct
    {
        public double Gain;
        public int FadeIn;
        public int FadeOut;
    }
}
