using Newtonsoft.Json;
using System.Collections.Generic;

namespace SelneTro.Communication
{
    /// <summary>
    /// One engine command: the JSON actions an edit produces, sent as a single line.
    /// </summary>
    public class CommandModel
    {
        #region 属性
        /// <summary>
        /// Actions in the order the engine runs them.
        /// </summary>
        [JsonProperty("actions")]
        public List<IAction> Actions { get; set; } = new List<IAction>();

        /// <summary>
        /// The engine runs this command ahead of queued edits (player control, snapshots).
        /// </summary>
        [JsonProperty("priority")]
        public bool Priority { get; set; }
        #endregion

        #region 方法
        /// <summary>
        /// Appends an action.
        /// </summary>
        public void Add(string action, object content)
        {
            Actions.Add(new JsonActionBase(action, content));
        }

        /// <summary>
        /// Appends an action.
        /// </summary>
        public void Add(JsonActionBase action)
        {
            Actions.Add(action);
        }
        #endregion
    }

    /// <summary>
    /// One action of a command.
    /// </summary>
    public interface IAction
    {
        /// <summary>name, one of <see cref="MovieCommand"/></summary>
        string Action { get; }

        object Content { get; }
    }

    /// <summary>
    /// An action: name and content.
    /// </summary>
    public class JsonActionBase : IAction
    {
        public JsonActionBase(string action, object content = null)
        {
            Action = action;
            Content = content;
        }

        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("content")]
        public object Content { get; set; }
    }

    /// <summary>
    /// Gathers the actions of several commands into one.
    /// </summary>
    public static class CommandModelExtension
    {
        /// <summary>
        /// Appends the actions of <paramref name="other"/>; skipped when it is null or
        /// <paramref name="isContains"/> is not true.
        /// </summary>
        public static void Combine(this CommandModel command, CommandModel other, bool? isContains = true)
        {
            if (command == null || other == null || isContains != true || ReferenceEquals(command, other))
            {
                return;
            }
            command.Actions.AddRange(other.Actions);
            command.Priority |= other.Priority;
        }
    }
}
