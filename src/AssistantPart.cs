/// <summary>
/// The body parts an assistant is assembled from, in the order the profile and the panel rows use.
/// </summary>
public enum AssistantPart
{
	HEAD,
	BODY,
	LEFT_ARM,
	RIGHT_ARM,
	LEGS
}
