/*
 * Support ticket categories numbered 0 to 4, starting at GeneralQuestion.
 */
namespace Prilarel.Model.Shared;

public enum SupportTicketCategory
{
    GeneralQuestion = 0,
    PlatformIssue,
    AccountIssue,
    WebsiteIssue,
    CommunityIssue
}
