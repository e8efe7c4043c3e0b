<%@ WebService Language="C#" Class="AdService" %>
// A plain stand-in for the ad web service that the control asks for its ad
// (src/com/galrinor/Reference.cs). It answers GetAdHTML with an ad made of what it was sent,
// in the form the control splits: title<newpart>url<newpart>bottom part.

using System.Web;
using System.Web.Services;

[WebService(Namespace = "http://galrinor.com/")]
public class AdService : WebService
{
    [WebMethod]
    public string GetAdHTML(string Domain, string ControlVersion, string rssUsed, string UserIP, string UserCulture)
    {
        return HttpUtility.HtmlEncode("Ads for " + Domain + " (" + UserCulture + ")")
            + "<newpart>" + HttpUtility.HtmlAttributeEncode(rssUsed)
            + "<newpart>" + HttpUtility.HtmlEncode("Stand-in ad for " + UserIP + ", " + ControlVersion + ", reading " + rssUsed);
    }
}
