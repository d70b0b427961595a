/// <summary>
/// Conversation states, with ready as the default zero value.
/// </summary>
public enum ConversationState
{
    ready,
    zeroPoints,
    notInteractable,
    inConversation
}
