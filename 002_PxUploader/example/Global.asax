<%@ Application Language="C#" %>
<%@ Import Namespace="System.Web.Mvc" %>
<%@ Import Namespace="System.Web.Routing" %>
<%@ Import Namespace="Mono.Data.Sqlite" %>
<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        RouteTable.Routes.MapRoute("Upload", "upload/{action}", new { controller = "Upload", action = "Index" });

        // data role untuk SqliteRoleProvider
        using (SqliteConnection cnn = new SqliteConnection(ConfigurationManager.ConnectionStrings["Roles"].ConnectionString))
        {
            cnn.Open();
            new SqliteCommand(System.IO.File.ReadAllText(Server.MapPath("~/App_Data/roles.sql")), cnn).ExecuteNonQuery();
        }
    }
</script>
