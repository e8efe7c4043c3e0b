<%@ Page Language="C#" %>
<%@ Register Assembly="FreeRssMuncher" Namespace="Galrinor" TagPrefix="grn" %>
<!DOCTYPE html>
<html>
<head>
    <title>Free RSS Muncher example</title>
</head>
<body>
    <grn:FreeRSSMuncher runat="server" Title="Town news and sport" Width="420px"
        RssFeedURLNo1="http://127.0.0.1:8080/feeds/news.xml"
        RssFeedURLNo2="http://127.0.0.1:8080/feeds/sport.xml"
        RssFeedURLNo3="http://127.0.0.1:8081/feeds/missing.xml"
        UseBullets="true" ShowPublishDate="true" OpenLinksInNewWindow="true" EnableRSSCaching="true"
        TitleFont="DejaVu Serif, 14pt, style=Bold" TitleColor="Navy"
        ItemFont="DejaVu Sans, 10pt" ItemColor="#334455" BackColor="#F4F0E6" />
</body>
</html>
