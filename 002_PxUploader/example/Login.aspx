<%@ Page Language="C#" %>
<script runat="server">
    // login forms untuk pengguna di web.config; nilai cookie-nya dipakai sebagai AuthenticationToken
    void Page_Load(object sender, EventArgs e)
    {
        string user = Request.Form["user"];
        if (user != null && FormsAuthentication.Authenticate(user, Request.Form["password"]))
            FormsAuthentication.SetAuthCookie(user, false);
        else
            Response.StatusCode = 403;
    }
</script>
<html>
<body>
    <form method="post" action="Login.aspx">
        <input name="user" /> <input name="password" type="password" /> <input type="submit" value="Login" />
    </form>
</body>
</html>
