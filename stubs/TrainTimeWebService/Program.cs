// Stand-in for the TrainTimeWebService web service (getStationAndTimeByStationName and
// getDetailInfoByTrainCode), answering from the timetable in timetable.txt. Option --FreeQueries N:
// at most N queries in 24 hours from an empty UserID.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

var app = WebApplication.Create(args);
int? freeQueries = app.Configuration.GetValue<int?>("FreeQueries");
var queries = new List<DateTime>();
// A train is its stops in order: station, arrival, departure, km and the code it runs under from there.
string[][][] trains = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "timetable.txt")).Replace("\r", "").Split("\n\n")
    .Select(train => train.Split('\n').Where(line => line != "" && !line.StartsWith("#")).Select(line => line.Split(' ')).ToArray())
    .ToArray();

bool OverQuota(HttpRequest request)
{
    if (freeQueries == null || request.Query["UserID"].ToString() != "")
    {
        return false;
    }
    lock (queries)
    {
        queries.RemoveAll(time => time < DateTime.UtcNow.AddDays(-1));
        if (queries.Count >= freeQueries)
        {
            return true;
        }
        queries.Add(DateTime.UtcNow);
        return false;
    }
}

IResult Reply(IEnumerable<XElement> rows)
{
    return Results.Content(new XElement("DataSet", rows).ToString(), "text/xml; charset=utf-8");
}

app.MapGet("/WebServices/TrainTimeWebService.asmx/getStationAndTimeByStationName", (HttpRequest request) =>
{
    if (OverQuota(request))
    {
        return Reply(new[] { new XElement("TimeTable", new XElement("TrainCode"), new XElement("FirstStation", "免费用户24小时内访问超过规定数量")) });
    }
    var rows = new List<XElement>();
    foreach (string[][] stops in trains)
    {
        int from = Array.FindIndex(stops, stop => stop[0] == request.Query["StartStation"]);
        int to = from < 0 ? -1 : Array.FindIndex(stops, from + 1, stop => stop[0] == request.Query["ArriveStation"]);
        if (to > 0)
        {
            TimeSpan use = TimeSpan.Parse(stops[to][1]) - TimeSpan.Parse(stops[from][2]);
            rows.Add(new XElement("TimeTable",
                new XElement("TrainCode", string.Join("\\", stops.Where(stop => stop.Length > 4).Select(stop => stop[4]))),
                new XElement("FirstStation", stops[0][0]),
                new XElement("StartStation", stops[from][0]),
                new XElement("StartTime", stops[from][2]),
                new XElement("ArriveStation", stops[to][0]),
                new XElement("ArriveTime", stops[to][1]),
                new XElement("KM", int.Parse(stops[to][3]) - int.Parse(stops[from][3])),
                new XElement("UseDate", (use < TimeSpan.Zero ? use.Add(TimeSpan.FromDays(1)) : use).ToString(@"hh\:mm"))));
        }
    }
    return Reply(rows.Count > 0 ? rows : new[] { new XElement("TimeTable", new XElement("TrainCode", "----")) });
});

app.MapGet("/WebServices/TrainTimeWebService.asmx/getDetailInfoByTrainCode", (HttpRequest request) =>
{
    if (OverQuota(request))
    {
        return Reply(new[] { new XElement("TrainDetailInfo", new XElement("TrainStation", "免费用户24小时内访问超过规定数量")) });
    }
    string[][] train = trains.FirstOrDefault(stops => stops.Any(stop => stop.Length > 4 && stop[4] == request.Query["TrainCode"]));
    return Reply(train == null
        ? new[] { new XElement("TrainDetailInfo", new XElement("TrainStation", "数据没有被发现")) }
        : train.Select(stop => new XElement("TrainDetailInfo",
            new XElement("TrainStation", stop[0] + (stop.Length > 4 ? "（车次：" + stop[4] + "）" : "")),
            new XElement("StartTime", stop[2]),
            new XElement("ArriveTime", stop[1]),
            new XElement("KM", stop[3]))));
});

app.Run();
