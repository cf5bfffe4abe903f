/*
 * Builds a one-scene, one-layer, one-keyframe Video in memory, writes it with a BinaryWriter and
 * reads it into a fresh Video, checking that the duration, names and keyframe fields survive and
 * that Read consumes exactly the bytes Write produced.
 */
using System.IO;
using Microsoft.Xna.Framework;
using SceneEdit.scene;
using Xunit;

namespace CharlieWin.Tests
{
    // The menu's background scenes (scene/data/*.zcx) are read by Video.Read.
    public class SceneDataTests
    {
        [Fact]
        public void VideoWrittenIsReadBackWithItsScenesLayersAndKeys()
        {
            Video video = new Video { duration = 12f };
            Scene scene = new Scene { name = "city", duration = 6f };
            SceneEdit.scene.Layer layer = new SceneEdit.scene.Layer { name = "sky" };
            // Every field is given a value other than its default, so a field that Write or Read
            // dropped would come back as zero, null or false.
            layer.keyframe.Add(new Keyframe { texture = "clouds", loc = new Vector3(1, 2, 3), a = 0.5f, angle = 0.25f, scale = new Vector2(2, 3), time = 1.5f, tween = true });
            scene.layer.Add(layer);
            video.scenes.Add(scene);

            MemoryStream stream = new MemoryStream();
            video.Write(new BinaryWriter(stream));
            // Rewinds the shared stream so Read starts at the first byte Write produced.
            stream.Position = 0;
            Video read = new Video();
            read.Read(new BinaryReader(stream));

            Assert.Equal(12f, read.duration);
            Assert.Equal("city", read.scenes[0].name);
            Keyframe key = read.scenes[0].layer[0].keyframe[0];
            Assert.Equal("sky", read.scenes[0].layer[0].name);
            Assert.Equal("clouds", key.texture);
            Assert.Equal(new Vector3(1, 2, 3), key.loc);
            Assert.Equal(new Vector2(2, 3), key.scale);
            Assert.Equal(0.5f, key.a);
            Assert.True(key.tween);
            // Equal position and length mean Read stopped exactly at the end of what Write put
            // out, neither short of it nor past it.
            Assert.Equal(stream.Length, stream.Position);
        }
    }
}
