using System.Globalization;

namespace SelneTro.Communication
{
    /// <summary>
    /// Reads an engine answer (<see cref="ITF.IPCContainer.Send"/>).
    /// </summary>
    public static class AnswerExtension
    {
        /// <summary>
        /// "true" or a non-zero number; false otherwise (also for an empty answer).
        /// </summary>
        public static bool ToBoolean(this string answer)
        {
            answer = answer?.Trim();
            return bool.TryParse(answer, out var value) ? value : answer.ToInt() != 0;
        }

        /// <summary>
        /// The number answered; 0 when the answer is not a number.
        /// </summary>
        public static int ToInt(this string answer)
        {
            return int.TryParse(answer?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }
    }
}
