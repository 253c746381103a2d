/*
 * Adds a clickable codex link, wrapped in a localized suffix sentence, to a LazyText. Nothing is
 * appended when the topic has no title value. Both methods return the same text instance, so calls
 * can be chained.
 */
using System.Text;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utility;

internal static class CodexExtensions
{
    public static LazyText AppendSeeTopic(this LazyText text, string topicID)
    {
        string titleParam = GetTopicTitleParamKey.Map(topicID);
        // A topic whose title key is absent or has no value leaves the text unchanged.
        if (Parameters.IsKeyPresentWithValue(titleParam))
        {
            string linkTextValue = $"<link=\"{topicID}\">{Parameters.GetString(titleParam)}</link>";
            text.Append(Parameters.GetString("Codex.SeeTopicSuffix").Format("Link", linkTextValue));
        }
        return text;
    }

    public static LazyText AppendClickForTopic(this LazyText text, string topicID)
    {
        string titleParam = GetTopicTitleParamKey.Map(topicID);
        if (Parameters.IsKeyPresentWithValue(titleParam))
        {
            string linkTextValue = $"<link=\"{topicID}\">{Parameters.GetString(titleParam)}</link>";
            text.Append(Parameters.GetString("Codex.ClickForTopicSuffix").Format("Link", linkTextValue));
        }
        return text;
    }

    /// <summary>
    /// Maps a topic ID such as "ships" to "Link.ships.Title". The ID keeps its case here.
    /// </summary>
    private static CachedStringOperation GetTopicTitleParamKey = new CachedStringOperation(o => $"Link.{o}.Title");
}
