/*
 * Declares the contracts for the simple-track mode: ITrackLogic checks a clip trim against its
 * source, and IMediaLogic covers brightness, saturation and contrast, transition lengths, fade
 * calculation and audio properties. Both are disposable, and each CommandModel they return is the
 * engine command for the edit.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using System;

namespace SelneTro.ProjectService.TrackOper.Logic.Interface
{
    /// <summary>
    /// Track rules of the simple-track mode.
    /// </summary>
    public interface ITrackLogic : IDisposable
    {
        /// <summary>
        /// The ref parameters receive the clamped left and right changes. The bool tells whether
        /// the clamped trim still leaves a clip long enough.
        /// </summary>
        bool CanTrim(AddClipContent clip, int srcLength, int leftChanged, int rightChanged, ref int newLeftChanged, ref int newRightChanged);
    }

    /// <summary>
    /// Media rules of the simple-track mode.
    /// </summary>
    public interface IMediaLogic : IDisposable
    {
        CommandModel ChangeEffect(AddClipContent clip, float brightness, float saturation, float contrast);

        void GetUpNextTransitionInOut(AddClipContent clip, ref int transitionIn, ref int transitionOut);

        Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> CalcAudioFadeInOutBySetTrim(AddClipContent clip, int inFrame, int outFrame, bool checkChange);

        CommandModel ChangeAudioProperties(AddClipContent clip, int volume, int fadeIn, int fadeOut);
    }
}
