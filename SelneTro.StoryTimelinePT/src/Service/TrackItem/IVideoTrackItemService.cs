/*
 * Declares video track item editing on top of ITrackItemBaseService: adding, trimming and moving
 * clips, with separate main-track trim and move, plus reverse, speed, mute and basic property
 * changes.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Video;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Video;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Service.TrackItem;

public interface IVideoTrackItemService : ITrackItemBaseService<VideoTrackItemModel>
{
    void BatchAdd(BatchAddVideoTrackItemDto batchAddVideoTrackItemDto);

    void Trim(TrimVideoTrackItemDto trimVideoTrackItemDto);

    void Move(MoveVideoTrackItemDto moveVideoTrackItemDto);

    void DragAdd(DragAddVideoTrackItemDto dragAddVideoTrackItemDto);

    void SetReverse(ReverseVideoTrackItemDto reverseVideoTrackItemDto);

    /// <summary>
    /// A bool query paired with SetSpeed, which takes a different DTO type and returns nothing.
    /// </summary>
    bool CanSetSpeed(CanSpeedVideoTrackItemDto canSpeedVideoTrackItemDto);

    void SetSpeed(SpeedVideoTrackItemDto speedVideoTrackItemDto);

    /// <summary>
    /// Unlike the text service, the main-track variants take their own DTO types, distinct from
    /// those of Trim and Move.
    /// </summary>
    void MainTrim(MainTrimVideoTrackItemDto mainTrimVideoTrackItemDto);

    void MainMove(MainMoveVideoTrackItemDto mainMoveVideoTrackItemDto);

    void SetMute(SetMuteVideoTrackItemDto setMuteVideoTrackItemDto);

    /// <summary>
    /// Unlike the other members, it takes a clip and two property models directly instead of a
    /// single DTO.
    /// </summary>
    void SetBasicProperties(AddClipContent clipContent, VideoBasicPropertiesModel srcProperties, VideoBasicPropertiesModel destProperties);
}
