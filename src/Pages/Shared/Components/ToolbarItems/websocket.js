// Notification push is outside this program's scope (DESIGN §6); the widget names this file, so it stays empty.
