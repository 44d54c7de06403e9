-- Sample rows for the SQL Server stand-in (SQLite syntax): one race with a stage under way now.
insert into prova values (1, 'Rally Amostra', 1);
insert into etapa values (10, 1, 'Etapa 1', datetime('now', 'localtime', '-1 hours'), datetime('now', 'localtime', '+6 hours'));
insert into RotaMain values (1, 10, 1, -8.61, 41.15), (1, 10, 2, -8.62, 41.16), (1, 10, 3, -8.64, 41.18);
insert into marco values (1, 10, -8.61, 41.15, 'Partida', 3, 0), (1, 10, -8.63, 41.17, 'Zona de excepcao', 4, 1);
insert into pessoa values (7, 'Ana Silva');
insert into participacaoProva values (1, 101, 7, 2), (1, 102, null, 2);
insert into rotasms values
    (1, 101, 1, 501, 10, datetime('now', 'localtime', '-20 minutes'), 41.15, -8.61, 80, 90, 120.5, 8, 0, 0, null, null, null),
    (2, 101, 1, 501, 10, datetime('now', 'localtime', '-10 minutes'), 41.16, -8.62, 95, 85, 121.0, 9, 0, 0, null, null, null),
    (3, 102, 1, 502, 10, datetime('now', 'localtime', '-5 minutes'), 41.17, -8.63, 0, 0, 118.0, 7, 0, 0, null, null, null);
