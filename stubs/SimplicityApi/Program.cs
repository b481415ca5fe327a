// Stand-in for the Simplicity web service: entry point.
SimplicityApi.ApiServer.Create(args).Run();
