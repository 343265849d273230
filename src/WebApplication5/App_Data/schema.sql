CREATE TABLE "user" (id INTEGER PRIMARY KEY AUTOINCREMENT, fname nvarchar, lname nvarchar, email nvarchar, password nvarchar, username nvarchar, picture nvarchar);
CREATE TABLE Post (postId INTEGER PRIMARY KEY AUTOINCREMENT, comments int, caption nvarchar, postName nvarchar, FK_username nvarchar, points int, time datetime);
CREATE TABLE user_like (usr_like_id INTEGER PRIMARY KEY AUTOINCREMENT, FK_username nvarchar, FK_postName nvarchar);
CREATE TABLE Comment (Id INTEGER PRIMARY KEY AUTOINCREMENT, FK_username nvarchar, FK_postName nvarchar, points int, comment_Text nvarchar, date_time datetime, user_picture nvarchar);
CREATE TABLE user_dislike (Id INTEGER PRIMARY KEY AUTOINCREMENT, FK_username nvarchar, FK_postName nvarchar);
CREATE TABLE comment_dislike (Id INTEGER PRIMARY KEY AUTOINCREMENT, FK_username nvarchar, FK_commentId int NOT NULL REFERENCES Comment(Id));
CREATE TABLE comment_like (Id INTEGER PRIMARY KEY AUTOINCREMENT, FK_commentId int NOT NULL REFERENCES Comment(Id), FK_username nvarchar);
CREATE TABLE Code (Id INTEGER PRIMARY KEY AUTOINCREMENT, FK_username nvarchar, cd int NOT NULL);
