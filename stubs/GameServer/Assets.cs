// Stand-in for the game's asset server: the four version lists and the bundles under /AssetBundle/,
// each an engine asset-bundle document {"assets": {"<name>": <value>}}. MasterData/masterdata holds
// data/master/*.json (one asset per table); Scenario/name holds data/scenario/name.json (a story's
// tables); art and sound bundles hold null (blank) assets, named as data/assets.json lists them plus
// the names the client derives from the bundle's own name.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		const string MasterBundle = "MasterData/masterdata";
		static readonly string[] VersionLists = { "AssetBundleVersionList.json", "SoundVersionList.json", "VoiceVersionList.json", "MovieVersionList.json" };
		JObject assets;

		byte[] Asset(string file, out int code)
		{
			code = 200;
			assets ??= JObject.Parse(File.ReadAllText(Path.Combine(DataDir, "assets.json")));
			file = Uri.UnescapeDataString(file);
			if (VersionLists.Contains(file)) {
				var bundles = new JArray(List(assets["lists"], file).Select(n => new JObject { ["name"] = n, ["version"] = (string)n == MasterBundle ? MasterVersion() : 1 }));
				return Json(new JObject { ["bundles"] = bundles });
			}
			string name = file.EndsWith(".usm") ? file.Substring(0, file.Length - 4) : file;
			var content = new JObject();
			if (name == MasterBundle) {
				foreach (string table in Directory.GetFiles(Path.Combine(DataDir, "master"), "*.json").OrderBy(f => f, StringComparer.Ordinal))
					content[Path.GetFileNameWithoutExtension(table)] = JToken.Parse(File.ReadAllText(table));
			} else if (name.StartsWith("Scenario/") && name.IndexOf('/', 9) < 0 && !name.Contains("..") && File.Exists(Path.Combine(DataDir, "scenario", name.Substring(9) + ".json"))) {
				content = JObject.Parse(File.ReadAllText(Path.Combine(DataDir, "scenario", name.Substring(9) + ".json")));
			} else {
				string leaf = name.Substring(name.LastIndexOf('/') + 1);
				if (leaf == "") { code = 404; return Json(Error(404, "no bundle " + file)); }
				// Units/c12 → c12.prefab, the unit's model (its body a skinned mesh); every art bundle also answers the
				// client's common texture names.
				if (name.StartsWith("Units/")) content[leaf + ".prefab"] = new JObject { ["body"] = new JArray("SkinnedMeshRenderer") };
				else content[leaf] = null;
				foreach (string n in new[] { "image_full", "image_battle_icon" }) content[n] = null;
				foreach (JToken n in List(assets["bundles"], name)) content[(string)n] = null;
			}
			return Json(new JObject { ["assets"] = content });
		}

		/// <summary>The master bundle's version: a hash of data/master, so that a changed table is fetched again.</summary>
		int MasterVersion()
		{
			using var sha = SHA256.Create();
			foreach (string f in Directory.GetFiles(Path.Combine(DataDir, "master"), "*.json").OrderBy(f => f, StringComparer.Ordinal)) {
				byte[] b = Encoding.UTF8.GetBytes(Path.GetFileName(f) + File.ReadAllText(f));
				sha.TransformBlock(b, 0, b.Length, null, 0);
			}
			sha.TransformFinalBlock(new byte[0], 0, 0);
			return 1 + (BitConverter.ToInt32(sha.Hash, 0) & 0x3fffffff);
		}
	}
}
