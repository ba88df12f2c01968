// Job 20: Crypto, BinaryStorage, XmlStorage, Catalogue and Replay files.
using System;
using System.IO;
using System.Security.Cryptography;
using Storage;
using Stockage;
using UnityEngine;
using Xunit;

/// <summary>
/// Round-trips the Catalogue, Crypto, BinaryStorage, XmlStorage and Replay formats through bytes
/// and files.
/// </summary>
public class StorageTests
{
	/// <summary>
	/// Path of a file copied next to the test assembly under Resources.
	/// </summary>
	static string Res(string file)
	{
		return Path.Combine(AppContext.BaseDirectory, "Resources", file);
	}

	[Fact]
	public void Catalogue_imports_saves_loads_and_exports()
	{
		string dir = TestEnv.Fresh();
		// import_xml reads catalog.xml from the data folder that Fresh has just created.
		File.Copy(Res("catalog.xml"), Path.Combine(dir, "catalog.xml"));
		Catalogue.Catalogue cat = Catalogue.Catalogue.import_xml();
		Assert.Equal(11, cat.goods.Length);
		Assert.Equal("idUtilities12", cat.goods[0].productcode);

		cat.save();
		// save writes a binary file rather than XML text, so its first byte is not '<'.
		Assert.NotEqual('<', (char)File.ReadAllBytes(Catalogue.Catalogue.Filename)[0]);
		Catalogue.Catalogue back = Catalogue.Catalogue.load();
		Assert.Equal(cat.version, back.version);
		Assert.Equal(cat.goods[1].markerName, back.goods[1].markerName);
		Assert.Equal(cat.goods[10].category, back.goods[10].category);

		File.Delete(Path.Combine(dir, "catalog.xml"));
		// export_xml writes catalog.xml again after the copy was deleted, and importing it gives
		// the same count of goods.
		back.export_xml();
		Assert.Equal(cat.goods.Length, Catalogue.Catalogue.import_xml().goods.Length);

		// a damaged file reads as no catalogue; a missing xml file throws
		File.WriteAllBytes(Catalogue.Catalogue.Filename, new byte[] { 1, 2, 3 });
		// load answers null for bytes it cannot read instead of throwing.
		Assert.Null(Catalogue.Catalogue.load());
		File.Delete(Path.Combine(dir, "catalog.xml"));
		Assert.Throws<FileNotFoundException>(() => Catalogue.Catalogue.import_xml());
	}

	[Fact]
	public void Crypto_round_trips_bytes_strings_and_files()
	{
		string dir = TestEnv.Fresh();
		byte[] data = new byte[20];
		for (int i = 0; i < data.Length; i++)
			data[i] = (byte)i;
		byte[] key = new byte[32], iv = new byte[16];
		byte[] sealedKey = Crypto.Encrypt(data, key, iv);
		// 20 bytes pad up to two 16-byte blocks, 32 bytes; 16 bytes also give 32, since input
		// filling whole blocks still gets a padding block.
		Assert.Equal(32, sealedKey.Length);
		Assert.Equal(32, Crypto.Encrypt(new byte[16], key, iv).Length);
		Assert.Equal(data, Crypto.Decrypt(sealedKey, key, iv));

		// The password overloads derive their key from the password, so the same password
		// decrypts.
		byte[] sealedPw = Crypto.Encrypt(data, "pw");
		Assert.Equal(data, Crypto.Decrypt(sealedPw, "pw"));

		string text = Crypto.Encrypt("héllo", "pw");
		Assert.Equal("héllo", Crypto.Decrypt(text, "pw"));
		// the string and byte forms derive the same key: UTF-16 bytes decrypt with the byte form
		Assert.Equal("héllo", System.Text.Encoding.Unicode.GetString(Crypto.Decrypt(Convert.FromBase64String(text), "pw")));

		string plain = Path.Combine(dir, "a.txt"), enc = Path.Combine(dir, "a.enc"), dec = Path.Combine(dir, "a.dec");
		File.WriteAllText(plain, new string('x', 9000));
		Crypto.Encrypt(plain, enc, "pw");
		// 9000 bytes round up to 563 blocks of 16, which is 9008 bytes.
		Assert.Equal(9008, new FileInfo(enc).Length);
		// The file form writes exactly the bytes the byte form gives for the same content and
		// password, so the output is the same on each run.
		Assert.Equal(File.ReadAllBytes(enc), Crypto.Encrypt(File.ReadAllBytes(plain), "pw"));
		Crypto.Decrypt(enc, dec, "pw");
		Assert.Equal(File.ReadAllText(plain), File.ReadAllText(dec));

		// wrong password, damaged or non-Base64 input
		Assert.Throws<CryptographicException>(() => Crypto.Decrypt(text, "other"));
		// Input shorter than one block fails in decryption instead of answering null.
		Assert.Throws<CryptographicException>(() => Crypto.Decrypt(new byte[] { 1, 2, 3 }, "pw"));
		// The string form decodes Base64 first, so bad Base64 fails with FormatException before
		// any decryption.
		Assert.Throws<FormatException>(() => Crypto.Decrypt("not base64!", "pw"));
	}

	[Fact]
	public void Binary_and_xml_storage_round_trip_and_fail_softly()
	{
		Account a = AccountManager.Create();
		a.set_counter("revival", 7);
		// The account passes through BinaryStorage bytes and back, keeping its counters and level
		// unlocks.
		Account b = (Account)BinaryStorage.FromBytes(BinaryStorage.ToBytes(a));
		Assert.Equal(7, b.get_counter("revival"));
		Assert.True(b.m_univers[0].m_levels[0].m_unlocked);
		// Unreadable bytes give null rather than an exception.
		Assert.Null(BinaryStorage.FromBytes(new byte[] { 1, 2, 3 }));

		WorldDefinition w = XmlStorage.Deserialize<WorldDefinition>(File.ReadAllText(Res("world.xml")));
		Assert.Equal(3, w.universes.Length);
		Assert.Equal(AccessType.progress, w.universes[1].access);
		Assert.Equal(LevelType.race, w.universes[0].levels[1].type);
		string xml = XmlStorage.Serialize(w);
		// Serialize returns text whose declaration names utf-16.
		Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-16\"?>", xml);
		Assert.Equal("002_002_r", XmlStorage.Deserialize<WorldDefinition>(xml).universes[1].levels[1].name);

		// null in gives null out and an empty string deserializes to null, while malformed XML
		// throws.
		Assert.Null(XmlStorage.Serialize<WorldDefinition>(null));
		Assert.Null(XmlStorage.Deserialize<WorldDefinition>(""));
		Assert.ThrowsAny<InvalidOperationException>(() => XmlStorage.Deserialize<WorldDefinition>("<oops>"));
	}

	[Fact]
	public void Replay_saves_loads_read_only_and_rewinds()
	{
		TestEnv.Fresh();
		EngineHost.Reset();
		Replay r = new Replay();
		TimeGame.m_time = 1f;
		// add stamps each event with TimeGame.m_time, so the clock is set before each call.
		r.add(ReplayAction.air_point, null, 0, 0, new Vector3(0, 2, 10));
		TimeGame.m_time = 1.1f;
		r.add(ReplayAction.air_point, null, 0, 0, new Vector3(0, 2, 11));   // within 200 ms: dropped
		TimeGame.m_time = 1.5f;
		r.add(ReplayAction.jump, null, 0, 0, new Vector3(0, 3, 12));
		// Spline ids are handed out in order of first request; an empty name gets -1.
		Assert.Equal(0, r.get_spline_id("s1"));
		Assert.Equal(1, r.get_spline_id("s2"));
		Assert.Equal(-1, r.get_spline_id(""));
		Assert.Equal(2, r.events.Count);
		// The time is stored times 100: 1 s gives 100.
		Assert.Equal(100, r.events[0].time);
		Assert.Equal(80f, r.events[0].pos);        // z * 8
		Assert.Equal(16f, r.events[0].speed_alt);  // y * 8

		string file = Application.temporaryCachePath + "/1_001_002.replay";
		r.save(file);
		// A loaded replay is read-only: an unknown spline name throws and add leaves it at two
		// events.
		Replay back = Replay.load(file);
		Assert.Equal(2, back.events.Count);
		Assert.Equal(ReplayAction.jump, back.events[1].action);
		Assert.Equal(1, back.get_spline_id("s2"));
		Assert.Throws<UnityException>(() => back.get_spline_id("s3"));
		back.add(ReplayAction.jump, null, 0, 0, Vector3.zero);
		Assert.Equal(2, back.events.Count);

		// the file name is the key: another name, or no file, gives no replay
		Assert.Null(Replay.load_from_bytes("2_001_002.replay", File.ReadAllBytes(file)));
		// Neither the folder nor the case of the extension matters, only the name.
		Assert.NotNull(Replay.load_from_bytes("/else/1_001_002.REPLAY", File.ReadAllBytes(file)));
		// A missing file gives null.
		Assert.Null(Replay.load(file + ".none"));

		TimeGame.m_time = 1.5f;
		// Rewinding to 1.5 s drops the jump stamped at 1.5 s and keeps the event at 1 s.
		back.rewind();
		Assert.Single(back.events);
		r.add(ReplayAction.end_of_replay, null, 0, 0, Vector3.zero);
		// Once end_of_replay is recorded, add records nothing more.
		r.add(ReplayAction.jump, null, 0, 0, Vector3.zero);
		Assert.Equal(ReplayAction.end_of_replay, r.events[r.events.Count - 1].action);

		// a ghost at the end of its run plays again from an earlier time once rewound
		ReplayTracking ghost = new ReplayTracking();
		ghost.m_replay = r;
		TimeGame.m_time = 3f;
		// At 3 s the ghost is past its last event and stops.
		ghost.update();
		Assert.True(ghost.m_isStopping);
		TimeGame.m_time = 1.25f;
		ghost.rewind();
		TimeGame.m_time = 1.6f;
		// Rewound to 1.25 s, the update at 1.6 s plays the jump stamped at 1.5 s again.
		ghost.update();
		Assert.True(ghost.m_isJumping);
	}
}
