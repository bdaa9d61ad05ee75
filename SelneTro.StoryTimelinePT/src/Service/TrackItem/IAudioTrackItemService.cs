using SelneTro.StoryTimelinePT.Dtos.TrackItem.Audio;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Service.TrackItem
{
	/// <summary>
	/// <see cref="AudioTrackItemModel"/>的接口
	/// </summary>
	/// <seealso cref="SelneTro.StoryTimelinePT.Service.TrackItem.ITrackItemBaseService{SelneTro.StoryTimelinePT.Models.TrackItem.AudioTrackItemModel}" />
	public interface IAudioTrackItemService : ITrackItemBaseService<AudioTrackItemModel>
	{
		/// <summary>The batch add.</summary>
		/// <param name="batchAddAudioTrackItemDto">The batch add audio track item dto.</param>
		void BatchAdd(BatchAddAudioTrackItemDto batchAddAudioTrackItemDto);

		/// <summary>The trim.</summary>
		/// <param name="trimAudioTrackItemDto">The trim audio track item dto.</param>
		void Trim(TrimAudioTrackItemDto trimAudioTrackItemDto);

		/// <summary>The move.</summary>
		/// <param name="moveAudioTrackItemDto">The move audio track item dto.</param>
		void Move(MoveAudioTrackItemDto moveAudioTrackItemDto);

		/// <summary>The drag add.</summary>
		/// <param name="dragAddAudioTrackItemDto">The drag add audio track item dto.</param>
		void DragAdd(DragAddAudioTrackItemDto dragAddAudioTrackItemDto);

		/// <summary>The can set speed.</summary>
		/// <param name="canSpeedAudioTrackItemDto">The can speed audio track item dto.</param>
		/// <returns>The <see cref="bool"/>.</returns>
		bool CanSetSpeed(CanSpeedAudioTrackItemDto canSpeedAudioTrackItemDto);

		/// <summary>The set speed.</summary>
		/// <param name="speedAudioTrackItemDto">The speed audio track item dto.</param>
		void SetSpeed(SpeedAudioTrackItemDto speedAudioTrackItemDto);

		/// <summary>The set reverse.</summary>
		/// <param name="reverseAudioTrackItemDto">The reverse audio track item dto.</param>
		void SetReverse(ReverseAudioTrackItemDto reverseAudioTrackItemDto);
	}
}
