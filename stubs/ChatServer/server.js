// Stands in for the game's chat server (Socket.IO): relays each "chat" message to every client; each JSON line typed on stdin is sent as one.
const { Server } = require("socket.io");
const http = require("http").createServer();
const io = new Server(http);
const port = +new URL(process.env.CHAT_SERVER || "http://127.0.0.1:5081").port;
io.on("connection", s => {
  console.log("client connected " + s.id);
  s.on("chat", m => io.emit("chat", m));
});
require("readline").createInterface({ input: process.stdin }).on("line", l => {
  if (!l.trim()) return;
  try { io.emit("chat", JSON.parse(l)); console.log("sent " + l); } catch (e) { console.log("not JSON: " + l); }
});
http.listen(port, "127.0.0.1", () => console.log("chat server stand-in on 127.0.0.1:" + port));
