// VALVINOR.Core.BPMLEntities is only named in a using (SendSMTPMailMessage.cs); none of its types is used.
namespace VALVINOR.Core.BPMLEntities
{
}
