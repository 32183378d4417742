// A share ride's rider entry (registerAt, playerId, registedCount, isHost) is the UserInfo record.
global using ShareRideInfo = UserInfo;
