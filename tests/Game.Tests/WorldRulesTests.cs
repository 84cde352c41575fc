using System.Collections;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;
using UnityEngine.Networking;
using X_UniTMX;
using Xunit;

/// <summary>What the world is read and made from: a TMX map, pooled bullets, and moving objects as a client sees them.</summary>
public class WorldRulesTests
{
	// 3 x 2 tiles; the tileset image holds 2 x 2 tiles (gids 1..4). 2147483652 is gid 4 flipped horizontally.
	const string TinyMap = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<map version=""1.0"" orientation=""orthogonal"" width=""3"" height=""2"" tilewidth=""32"" tileheight=""32"">
 <properties><property name=""type"" value=""night""/></properties>
 <tileset firstgid=""1"" name=""tiny"" tilewidth=""32"" tileheight=""32"">
  <image source=""tiny.png"" width=""64"" height=""64""/>
  <tile id=""1""><properties><property name=""type"" value=""spawn""/><property name=""colh"" value=""0.5""/></properties></tile>
 </tileset>
 <layer name=""collision"" width=""3"" height=""2""><data encoding=""csv"">
2,0,0,
0,0,1
</data></layer>
 <layer name=""walls"" width=""3"" height=""2"">
  <properties><property name=""walllayer"" value=""true""/></properties>
  <data encoding=""csv"">0,0,2147483652,
0,0,0</data>
 </layer>
</map>";

	[Fact]
	public void TmxLayersTilesAndPropertiesAreRead()
	{
		NetworkManager.Shutdown();
		Engine.Reset();
		XmlDocument xml = new XmlDocument();
		xml.LoadXml(TinyMap);
		// As MapLoader.loadMap builds it for "Maps/Tiny".
		Map map = new Map("Maps/Tiny", xml, true, string.Empty, "Maps/", new GameObject("Loader"), Shader.Find("Sprites/Diffuse"));

		Assert.Equal("night", map.GetPropertyAsString("type"));
		Assert.Equal(2, map.Layers.Count);
		TileLayer collision = (TileLayer)map.Layers[0], walls = (TileLayer)map.Layers[1];
		Assert.Equal("collision", collision.Name);
		Assert.False(collision.GetPropertyAsBoolean("walllayer"));
		Assert.True(walls.GetPropertyAsBoolean("walllayer"));

		// Tiles[x, y] with y up from the bottom row: the file's first row is y = 1.
		Tile spawn = collision.Tiles[0, 1];
		Assert.Equal("spawn", spawn.GetPropertyAsString("type"));
		Assert.Equal(0.5f, spawn.GetPropertyAsFloat("colh"));
		Assert.Equal(new Rect(32, 0, 32, 32), spawn.Source);
		Assert.Equal(string.Empty, collision.Tiles[2, 0].GetPropertyAsString("type"));
		Assert.Equal(0f, collision.Tiles[2, 0].GetPropertyAsFloat("colh"));
		Assert.Null(collision.Tiles[1, 1]);

		Tile flipped = walls.Tiles[2, 1];
		Assert.Equal(SpriteEffects.FlipHorizontally, flipped.SpriteEffects);
		Assert.Equal(new Rect(32, 32, 32, 32), flipped.Source);
		Assert.NotNull(flipped.TileSet.Texture);
	}

	[Fact]
	public void CleanNetworkPutsAPooledBulletBackToThePrefabValues()
	{
		NetworkManager.Shutdown();
		Engine.Reset();
		GameObject prefab = Engine.BuildPrefab("Bullet", go =>
		{
			go.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			go.AddComponent<Bullet>();
			BulletNetwork values = go.AddComponent<BulletNetwork>();
			values._speed = 12f;
			values._distanceMax = 7f;
			values._animationId = 2;
		});
		// A new shot, as WeaponHolder.MakeBullet makes one, then what a sniper shot leaves on it.
		Bullet bullet = Object.Instantiate(prefab.GetComponent<Bullet>(), Vector3.zero, Quaternion.identity);
		BulletNetwork network = bullet.GetComponent<BulletNetwork>();
		network.InitNetwork();
		network.CleanNetwork();
		bullet.transform.localScale *= 1.5f;
		bullet.Speed *= 2f;
		bullet.DistanceMax *= 2f;
		bullet.AnimationID = 1;
		bullet.WeaponType = (int)WeaponEnum.SNIPER;
		bullet.NextBurn = 0.3f;
		bullet.ExplosionLevel = 1f;
		network.Network_playerIdAuthor = 3;
		network.Network_currentDirection = Vector2.up;

		// Back from the pool for the next shot.
		network.CleanNetwork();
		Assert.Equal(new Vector3(0.5f, 0.5f, 1f), bullet.transform.localScale);
		Assert.Equal(12f, bullet.Speed);
		Assert.Equal(7f, bullet.DistanceMax);
		Assert.Equal(2, bullet.AnimationID);
		Assert.Equal(-1, bullet.WeaponType);
		Assert.Equal(0f, bullet.NextBurn);
		Assert.Equal(0f, bullet.ExplosionLevel);
		Assert.Equal(-1, bullet.PlayerIdAuthor);
		Assert.Equal(Vector2.zero, network._currentDirection);
	}

	/// <summary>A server state as OnSerialize writes it (position, no scale), with lag seconds of lag compensation.</summary>
	static void Receive(NetworkTransform2D moving, Vector2 position, double lag)
	{
		NetworkWriter writer = new NetworkWriter();
		writer.Write(0);
		writer.Write(lag);
		writer.WritePackedUInt32(2);
		writer.Write(position);
		writer.Write(Vector2.zero);
		writer.WritePackedUInt32(1);
		moving.OnDeserialize(new NetworkReader(writer.ToArray()), false);
	}

	[Fact]
	public void AClientInterpolatesBetweenItsLastTwoStatesAndKeepsItsPredictionsInTimeOrder()
	{
		NetworkManager.Shutdown();
		Engine.Reset();
		new GameObject("NetworkManager").AddComponent<NetworkManager>().StartClient();
		NetworkTransform2D shown = new GameObject("Shown", typeof(Rigidbody2D)).AddComponent<NetworkTransform2D>();
		NetworkTransform2D predicted = new GameObject("Predicted", typeof(Rigidbody2D)).AddComponent<NetworkTransform2D>();
		predicted.interpolationMode = false;
		predicted.predictionMode = true;
		predicted.clientServerPredictionLagCompensation = true;
		predicted.GetComponent<Rigidbody2D>().velocity = new Vector2(5, 0);
		Engine.Run(1f);
		Receive(shown, new Vector2(10, 0), 0);
		Receive(predicted, predicted.transform.position, 0);
		Engine.Run(0.1f);
		Receive(shown, new Vector2(20, 0), 0);
		// Shown 0.1 s back: a fifth of the way from the first state to the second.
		Engine.Frame();
		Assert.Equal(12f, shown.transform.position.x, 1);

		// A state dated between two recorded predictions, 2 off: the object snaps and the state joins the history.
		Receive(predicted, predicted.transform.position + Vector3.up * 2, 0.03);
		IEnumerable history = (IEnumerable)typeof(NetworkTransform2D).GetField("predictionStates", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(predicted);
		float[] times = history.Cast<object>().Select(s => (float)s.GetType().GetField("timestamp", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s)).ToArray();
		Assert.Equal(times.OrderBy(t => t), times);
	}
}
